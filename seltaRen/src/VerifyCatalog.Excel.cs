using System;
using System.Collections;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;

namespace seltaRen
{
	/// <summary>
	/// Excel helpers of the verification: the size of a sheet, the sheet that holds the catalog
	/// (its header rows match the template's catalog definitions) and the cluster price sheets.
	/// </summary>
	public partial class VerifyCatalog
	{
		private int xl9GetWorksheetRowCount(Excel.Worksheet ws)
		{
			return ws.UsedRange.Rows.Count;
		}

		private int xl9GetWorksheetColumnCount(Excel.Worksheet ws)
		{
			return ws.UsedRange.Columns.Count;
		}

		/// <summary>
		/// Reads rows first to last of the sheet's used columns, trimmed, with null for an empty
		/// cell.
		/// </summary>
		private string[][] xl9GetRows(Excel.Worksheet ws, int first, int last)
		{
			int cols = xl9GetWorksheetColumnCount(ws);
			Excel.Range range = ws.get_Range((Excel.Range)ws.Cells[first, 1], (Excel.Range)ws.Cells[last, cols]);
			System.Array values = (System.Array)range.Cells.Value2;
			string[][] rows = new string[last - first + 1][];
			for (int r = 0; r < rows.Length; r++)
			{
				rows[r] = new string[cols];
				for (int c = 0; c < cols; c++)
				{
					object value = values.GetValue(r + 1, c + 1);
					rows[r][c] = value == null ? null : value.ToString().Trim();
				}
			}
			return rows;
		}

		/// <summary>
		/// Finds the sheet whose header rows match catalog definitions in every column (German
		/// names and/or ORG_NAME as HEADERCHECKTYPE says, '.' standing for '#'). catDefs is then
		/// put into the sheet's column order: each matched definition gets its column as order,
		/// the others follow with order -1. The BMEcat writer gets the column names. A catalog
		/// structure sheet found on the way is written first.
		/// </summary>
		private Excel.Worksheet xl9FindCatalogWorksheetAndSortDefs(Excel.Sheets sheets, ArrayList catDefs, out Excel.Worksheet workSheet)
		{
			workSheet = null;
			foreach (Excel.Worksheet ws in sheets)
			{
				if (xl9GetWorksheetRowCount(ws) < 2)
					continue;
				string[][] head = xl9GetRows(ws, 1, 2);
				if (m_bmeCatalogXml.isCatalogStructure(head[0]))
				{
					lAction.Text = Globals.RessourceHandler.GetMessage("writeCatalogStructure");
					getCatalogStructureDataFromXl9WorkSheet(ws, 2);
					continue;
				}

				List<CatalogDefinition> byColumn = new List<CatalogDefinition>();
				for (int c = 0; c < head[0].Length; c++)
				{
					CatalogDefinition cd = findCatalogDef(catDefs, head[0][c], head[1][c]);
					if (cd == null)
					{
						byColumn = null;
						break;
					}
					byColumn.Add(cd);
				}
				if (byColumn == null || byColumn.Count == 0)
					continue;

				ArrayList rest = new ArrayList();
				foreach (CatalogDefinition cd in catDefs)
				{
					cd.order = -1;
					if (!byColumn.Contains(cd))
						rest.Add(cd);
				}
				for (int c = byColumn.Count - 1; c >= 0; c--)
					byColumn[c].order = c;
				catDefs.Clear();
				catDefs.AddRange(byColumn);
				catDefs.AddRange(rest);

				string[] orgNames = (string[])(m_xlsStartRow == 3 ? head[1] : head[0]).Clone();
				for (int c = 0; c < orgNames.Length; c++)
					orgNames[c] = orgNames[c].Replace(".", "#");
				m_bmeCatalogXml.setNameList(head[0], orgNames);
				m_bmeCatalogXml.fillDefOrderArticle(orgNames, m_settings.m_selectedPartner, m_settings.m_nullifyPrices);

				workSheet = ws;
				return ws;
			}
			return null;
		}

		/// <summary>
		/// Checks the cluster price sheets: a sheet whose header row (technical names, '.' for
		/// '#') holds CLUSTER_PRICE columns. Each data row goes to the BMEcat writer, and every
		/// price amount must be a number.
		/// </summary>
		private void xl9VerifyClusterPriceData(Excel.Sheets sheets)
		{
			foreach (Excel.Worksheet ws in sheets)
			{
				int rows = xl9GetWorksheetRowCount(ws);
				if (rows < 2)
					continue;
				string[][] head = xl9GetRows(ws, 1, 2);
				for (int h = 1; h >= 0; h--)
				{
					string[] orgNames = new string[head[h].Length];
					for (int c = 0; c < orgNames.Length; c++)
						orgNames[c] = head[h][c] == null ? null : head[h][c].Replace(".", "#");
					if (!m_bmeCatalogXml.isClusterPriceDefinition(orgNames) || rows < h + 2)
						continue;

					string[][] data = xl9GetRows(ws, h + 2, rows);
					for (int r = 0; r < data.Length; r++)
					{
						if (Array.TrueForAll(data[r], v => v == null))
							continue;
						for (int c = 0; c < orgNames.Length; c++)
						{
							if (orgNames[c] == null || !orgNames[c].Contains("CLUSTER_PRICE#PRICE_AMOUNT") || data[r][c] == null)
								continue;
							try
							{
								CheckNumberNotZero(data[r][c], 0);
							}
							catch (FormatException)
							{
								AddLogEntry(LogType.Error, r + h + 2, "", head[0][c] ?? orgNames[c], "catalogData",
									String.Format(Globals.RessourceHandler.GetError("excelFormat"), head[0][c] ?? orgNames[c], data[r][c], ws.Name));
							}
						}
						m_bmeCatalogXml.fillClusterPriceData(data[r], m_settings.m_selectedPartner);
					}
					break;
				}
			}
		}
	}
}
