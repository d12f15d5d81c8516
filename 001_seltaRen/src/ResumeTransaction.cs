namespace seltaRen
{
    using System.Windows.Forms;

    public class ResumeTransaction : Form
    {
        public ResumeTransaction(Form prevForm, Settings settings, Menu menu) { }
        public void UpdateContents() { }
    }
}
