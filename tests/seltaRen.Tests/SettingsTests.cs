using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using seltaRen;
using Xunit;

namespace seltaRen.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void FirstStartAsksForTheLanguageAndKeepsItInEpuIni()
        {
            TestHome.Fresh();
            Timer answer = new Timer { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is LanguageSelectForm);
                if (form == null) return;
                answer.Stop();
                ((RadioButton)form.Controls.Find("rbEnglish", false)[0]).Checked = true;
                ((Button)form.Controls.Find("bOk", false)[0]).PerformClick();
            };
            answer.Start();

            Settings first = new Settings(new string[0]);
            Assert.Equal("en", first.m_language);
            string ini = File.ReadAllText(Path.Combine(TestHome.Config, "catman", "epu.ini"));
            Assert.Contains("[Language]\nLanguage=en", ini);
            Assert.Contains("URL=http://upload.example/catman/eprocupload.phtml", ini);

            // a later start reads the language without asking
            Assert.Equal("en", new Settings(new string[0]).m_language);
        }
    }
}
