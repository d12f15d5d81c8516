namespace seltaRen
{
    using System.Windows.Forms;

    public class SelectCatalog : Form
    {
        public SelectCatalog(Form prevForm, Settings settings, Menu menu) { }
    }
}
