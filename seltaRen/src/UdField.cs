/*
 * Holds one field's view order, name, default value and mandatory setting as a plain mutable
 * record; the constructor fills all four through the properties, whose setters store values
 * without checks.
 */
namespace seltaRen
{
    public class UdField
    {
        private int _viewOrder;
        private string _name;
        private string _defaultValue;
        private string _mandatory;

        /// <summary>
        /// Null or empty strings and any integer order are stored as given.
        /// </summary>
        public UdField(int viewOrder, string name, string defaultValue, string mandatory)
        {
            this.ViewOrder = viewOrder;
            this.Name = name;
            this.DefaultValue = defaultValue;
            this.Mandatory = mandatory;
        }

        public int ViewOrder
        {
            get { return _viewOrder; }
            set { _viewOrder = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        /// <summary>
        /// Held as free text rather than a bool, so no particular values are enforced here.
        /// </summary>
        public string Mandatory
        {
            get { return _mandatory; }
            set { _mandatory = value; }
        }



    }
}
