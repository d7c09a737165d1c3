/*
 * Exercises patcherForm and readmeForm through xUnit, each test inside its own fresh temporary
 * working directory. Private members are reached by reflection: call invokes non-public instance
 * methods, click raises a control's Click, and one test sets a private field directly. closeForms
 * runs an action under a timer that dismisses the forms it opens and collects their captions, so
 * error boxes and dialogs are checked by caption.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Patcher.Tests
{
    public class PatcherTests : IDisposable
    {
        private readonly string oldDirectory = Directory.GetCurrentDirectory();
        private readonly string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>
        /// Makes the temp directory current so the relative file names below all land in it; the
        /// current directory is process-wide, which is why parallel runs are disabled.
        /// </summary>
        public PatcherTests()
        {
            Directory.CreateDirectory(directory);
            Directory.SetCurrentDirectory(directory);
        }

        public void Dispose()
        {
            // Restores the old directory first, since Windows won't delete a directory that is
            // still current.
            Directory.SetCurrentDirectory(oldDirectory);
            Directory.Delete(directory, true);
        }

        /// <summary>
        /// Runs action and closes, one a tick, the newest open form: each modal box or dialog it
        /// opens, and a main form left open. Returns the captions of the forms it closed.
        /// </summary>
        private static List<string> closeForms(Action action)
        {
            var captions = new List<string>();
            // A Windows Forms timer ticks only while a message loop runs, so it fires inside the
            // modal loops or Application.Run started by action; each tick closes one form.
            using (var timer = new Timer { Interval = 300 })
            {
                timer.Tick += (sender, e) =>
                {
                    if (Application.OpenForms.Count > 0)
                    {
                        // The newest form is the one on top, so nested dialogs close innermost
                        // first.
                        var form = Application.OpenForms[Application.OpenForms.Count - 1];
                        captions.Add(form.Text);
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return captions;
        }

        private static object call(object target, string name, params object[] args)
        {
            // A wrong name makes GetMethod return null, and Invoke then fails with
            // NullReferenceException.
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>Raises the control's Click event as a user's click does.</summary>
        private static void click(Form form, string name)
        {
            // OnClick is protected, hence the reflective call.
            call(form.Controls[name], "OnClick", EventArgs.Empty);
        }

        [Fact]
        public void StartShowsErrorAndEndsWithoutValidPatch()
        {
            // Invoking the entry point runs Main itself; closeForms returns once Main does.
            Action main = () => typeof(patcherForm).Assembly.EntryPoint.Invoke(null, null);
            Assert.Equal(new[] { "Fehler" }, closeForms(main));

            // A patch with only its header and end marker, and no records, still yields exactly
            // one error box.
            File.WriteAllText("SD3GER203.IPS", "PATCHEOF");
            Assert.Equal(new[] { "Fehler" }, closeForms(main));
        }

        [Fact]
        public void BrowseOpensDialogAndCancelKeepsPath()
        {
            var form = new patcherForm();
            var path = form.Controls["pathTextBox"].Text;
            // Exactly one form opens; closing it acts as cancel.
            Assert.Single(closeForms(() => click(form, "browseButton")));
            Assert.Equal(path, form.Controls["pathTextBox"].Text);
        }

        [Fact]
        public void ApplyIPSWritesRecordsAtTheirOffsetsPlusTheHeader()
        {
            // A literal record of two bytes at 0x10 and a run of three 0xCC at 0x20.
            var ips = Encoding.ASCII.GetBytes("PATCH").Concat(new byte[] { 0, 0, 0x10, 0, 2, 0xAA, 0xBB, 0, 0, 0x20, 0, 0, 0, 3, 0xCC })
                .Concat(Encoding.ASCII.GetBytes("EOF")).ToArray();

            var form = new patcherForm();
            // Puts the patch bytes into the private ips field instead of loading a file.
            typeof(patcherForm).GetField("ips", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, ips);

            // Patches an image without a header and one of 4194816 bytes (4194304 plus 512);
            // offsets shift by the header, so 0x10 lands at 528 in the larger one.
            foreach (var header in new[] { 0, 512 })
            {
                var expected = new byte[header == 0 ? 64 : 4194816];
                File.WriteAllBytes("rom.sfc", expected);
                // Each image is hashed before it is patched; the hash itself isn't checked here.
                call(form, "calcMD5", "rom.sfc");

                Assert.False((bool)call(form, "applyIPS", "rom.sfc"));
                expected[header + 0x10] = 0xAA;
                expected[header + 0x11] = 0xBB;
                // The run record with count 3 fills 0x20 through 0x22 with 0xCC; every other byte
                // must stay zero.
                expected[header + 0x20] = expected[header + 0x21] = expected[header + 0x22] = 0xCC;
                Assert.Equal(expected, File.ReadAllBytes("rom.sfc"));
            }
        }

        [Fact]
        public void StartRejectsMissingAndUnknownImage()
        {
            var form = new patcherForm();
            // No rom.sfc exists yet, so start must report an error.
            form.Controls["pathTextBox"].Text = "rom.sfc";
            Assert.Equal(new[] { "Fehler" }, closeForms(() => click(form, "startButton")));

            var image = new byte[4194816];
            // Byte 600, past the 512-byte header, is set: right size but unknown content, and the
            // file must stay untouched.
            image[600] = 1;
            File.WriteAllBytes("rom.sfc", image);
            Assert.Equal(new[] { "Fehler" }, closeForms(() => click(form, "startButton")));
            Assert.Equal(image, File.ReadAllBytes("rom.sfc"));
        }

        [Fact]
        public void ReadmeShowsTheFileAndInfoLabelRejectsUnknownOne()
        {
            File.WriteAllText("README.TXT", "Hallo");
            using (var readme = new readmeForm())
            {
                readme.Show();
                Assert.Equal("Hallo", readme.Controls["readmeTextBox"].Text);
            }

            Assert.Equal(new[] { "Fehler" }, closeForms(() => click(new patcherForm(), "infoLabel")));
        }

        [Fact]
        public void CalcMD5SkipsCopierHeaderAndGivesEmptyForLargerFiles()
        {
            var image = new byte[4194304];
            image[0] = 1;
            // A 512-byte header before 4194304 image bytes must hash like the image alone, in
            // BitConverter's dash-separated hex.
            File.WriteAllBytes("rom.smc", new byte[512].Concat(image).ToArray());
            var form = new patcherForm();
            Assert.Equal(BitConverter.ToString(MD5.Create().ComputeHash(image)), call(form, "calcMD5", "rom.smc"));

            // One byte more than header plus image gives an empty string instead of a hash.
            File.WriteAllBytes("rom.smc", new byte[4194817]);
            Assert.Equal(string.Empty, call(form, "calcMD5", "rom.smc"));
        }
    }
}
