/*
 * Holds only a field name, set by the constructor and changeable afterward through Name.
 */
namespace seltaRen
{
    public class UdFieldNG
    {
        private string _name;

        public UdFieldNG(string name)
        {
            this.Name = name;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
