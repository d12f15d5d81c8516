namespace seltaRen
{
    using System.Windows.Forms;

    public class EditJob : Form
    {
        public EditJob(Form prevForm, Settings settings, Job job, Menu menu) { }
    }
}
