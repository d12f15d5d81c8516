/*
 * Stores string values under definition keys, each mapped to a column object that holds the value
 * and the same definition. The nine-argument constructor seeds the keys from a shared prefix, and
 * every read and write, including the indexer, goes through the add-or-update and lookup methods.
 */
using System;
using System.Collections.Generic;

namespace seltaRen.Data
{
    public class ConfigElementColumn
    {
        private String _value;
        private String _definition;

        public ConfigElementColumn()
        {

        }

        public ConfigElementColumn(String value, String defintion)
        {
            _value = value;
            _definition = defintion;
        }

        public String Value { get => _value; set => _value = value; }
        public String Definition { get => _definition; set => _definition = value; }
    }

    public class ConfigElement
    {
        /// <summary>
        /// Prepended to each field name in the nine-argument constructor; callers must pass the
        /// same full prefixed string to read a value back.
        /// </summary>
        public const String DEFINITION_PREFIX = "ARTICLE#UDX.CONFIG_ELEMENT#";

        /// <summary>
        /// A column's Definition matches its key when added, but setting Definition later does not
        /// re-key the dictionary.
        /// </summary>
        private Dictionary<String, ConfigElementColumn> _columns = new Dictionary<string, ConfigElementColumn>();

        public ConfigElement()
        {

        }

        public ConfigElement(String supplierAid, String type, String name, String defaultValues, String sortOrder, String priceAmount,
            String maxPrice, String errorMessage, String remark) : this()
        {
            AddOrUpdateColumn(DEFINITION_PREFIX + "SUPPLIER_AID", supplierAid);
            AddOrUpdateColumn(DEFINITION_PREFIX + "TYPE", type);
            AddOrUpdateColumn(DEFINITION_PREFIX + "NAME", name);
            AddOrUpdateColumn(DEFINITION_PREFIX + "DEFAULT_VALUES", defaultValues);
            AddOrUpdateColumn(DEFINITION_PREFIX + "SORT_ORDER", sortOrder);
            AddOrUpdateColumn(DEFINITION_PREFIX + "PRICE_AMOUNT", priceAmount);
            AddOrUpdateColumn(DEFINITION_PREFIX + "MAX_PRICE", maxPrice);
            AddOrUpdateColumn(DEFINITION_PREFIX + "ERROR_MESSAGE", errorMessage);
            AddOrUpdateColumn(DEFINITION_PREFIX + "REMARK", remark);
        }

        public void AddOrUpdateColumn(String definition, String value)
        {
            // An existing key keeps its column object and only its Value changes, so a repeated
            // definition never adds a second entry; a null definition makes the dictionary throw
            // ArgumentNullException.
            if (_columns.ContainsKey(definition))
            {
                _columns[definition].Value = value;
            }
            else
            {
                _columns.Add(definition, new ConfigElementColumn(value, definition));
            }
        }

        public String GetColumnValue(String definition)
        {
            if (_columns.ContainsKey(definition))
            {
                return _columns[definition].Value;
            }
            else
            {
                // An unknown definition throws instead of returning null, so reads through the
                // indexer throw too.
                throw new KeyNotFoundException("The column '" + definition + "' is not defined!.");
            }
        }

        public String this[String definition]
        {
            get => GetColumnValue(definition);
            set => AddOrUpdateColumn(definition, value);
        }
    }
}
