using System;
using System.Collections;
using Excel = Microsoft.Office.Interop.Excel;

namespace seltaRen
{
	public partial class VerifyCatalog
	{
		private int xl9GetWorksheetRowCount(Excel.Worksheet ws) { throw new NotImplementedException(); }
		private int xl9GetWorksheetColumnCount(Excel.Worksheet ws) { throw new NotImplementedException(); }
		private Excel.Worksheet xl9FindCatalogWorksheetAndSortDefs(Excel.Sheets sheets, ArrayList catDefs, out Excel.Worksheet workSheet) { throw new NotImplementedException(); }
		private void xl9VerifyClusterPriceData(Excel.Sheets sheets) { throw new NotImplementedException(); }
	}
}
