/*
 * Patches a user-chosen ROM file in place with an IPS patch that is read at startup, checking MD5
 * hashes of the patch, of the ROM before and after patching, and of the readme. Load reads the
 * patch into ips. Start hashes the ROM, which also sets header. applyIPS then writes each record
 * at header plus the record offset and hashes the file again. The readme form opens only after the
 * hash of README.TXT matches.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO;

namespace Patcher
{
    public partial class patcherForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds the whole patch file; it is filled by patcherForm_Load only when its hash matches,
        /// and applyIPS reads records from it.
        /// </summary>
        private byte[] ips;
        /// <summary>
        /// Byte shift added to every patch offset. Each calcMD5 call sets it as a side effect, so
        /// applyIPS uses the value from the latest hash, which startButton_Click takes of the ROM
        /// just before patching.
        /// </summary>
        private int header;

        public patcherForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the hash as upper-case hex pairs joined by dashes, or an empty string for files
        /// of 4194817 bytes or more, and an empty string matches no expected hash.
        /// </summary>
        private string calcMD5(string filePath)
        {
            using (var stream = new FileInfo(filePath).Length < 4194817 ? File.OpenRead(filePath) : null)
            {
                if (stream != null)
                {
                    // Hashing starts at header, which skips the first 512 bytes only when the
                    // length is exactly 4194816; a 4194816-byte file sets header to 512, and any
                    // shorter file sets it to 0.
                    stream.Position = header = stream.Length == 4194816 ? 512 : 0;
                    return BitConverter.ToString(MD5.Create().ComputeHash(stream));
                }
                else
                    return string.Empty;
            }
        }

        private void patcherForm_Load(object sender, EventArgs e)
        {
            // This relative path is resolved against the current directory.
            if (File.Exists("SD3GER203.IPS"))
            {
                if (calcMD5("SD3GER203.IPS") == "1D-BB-CF-BD-DB-A0-68-EE-5D-64-AC-43-E0-E3-5E-56")
                    ips = File.ReadAllBytes("SD3GER203.IPS");
                else
                {
                    MessageBox.Show("Die Patchdatei „SD3GER203.IPS“ ist defekt.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Closing the form here keeps the program from going on without a usable
                    // patch.
                    Close();
                }
            }
            else
            {
                MessageBox.Show("Die Patchdatei „SD3GER203.IPS“ wurde nicht gefunden.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        private bool applyIPS(string romPath)
        {
            // OpenWrite does not truncate, so only the bytes named by records change and the rest
            // of the ROM stays as it was.
            using (var patchedROM = File.OpenWrite(romPath))
            {
                // Skips the five-byte IPS header; each pass of the loop handles one record.
                var offset = 5;

                // Stops once three or fewer bytes remain, so the trailing three-byte end marker is
                // never parsed as a record.
                while (offset + 3 < ips.Length)
                {
                    // Reads three big-endian offset bytes; for example, 01 02 03 gives 66051,
                    // which is then shifted by header.
                    patchedROM.Position = header + ((ips[offset] << 16) + (ips[offset + 1] << 8) + ips[offset + 2]);

                    // A nonzero two-byte size means that many literal data bytes follow; size 4
                    // writes ips[offset+5] through ips[offset+8] and advances offset by 9.
                    if ((ips[offset + 3] << 8) + ips[offset + 4] != 0)
                    {
                        patchedROM.Write(ips, offset + 5, (ips[offset + 3] << 8) + ips[offset + 4]);

                        offset += 5 + (ips[offset + 3] << 8) + ips[offset + 4];
                    }
                    else
                    {
                        // A zero size marks a run: a two-byte count, then one byte written count
                        // times, so a run record is always 8 bytes.
                        for (var i = 0; i < (ips[offset + 5] << 8) + ips[offset + 6]; i++)
                            patchedROM.WriteByte(ips[offset + 7]);

                        offset += 8;
                    }
                }
            }

            // Hashes the written file again, which also resets header, and succeeds only on the
            // expected patched hash, the same one startButton_Click treats as already patched.
            return calcMD5(romPath) == "1E-D5-84-F4-80-7A-D6-29-48-EB-82-B7-B5-D5-CA-0D";
        }

        private void showReadme()
        {
            if (File.Exists("README.TXT"))
            {
                // The hash must match before the readme form opens; readmeForm then reads the file
                // again on its own.
                if (calcMD5("README.TXT") == "D2-F1-14-17-AC-9F-EC-6B-FE-98-BD-99-0C-36-57-4D")
                {
                    using (var readme = new readmeForm())
                        readme.ShowDialog();
                }
                else
                    MessageBox.Show("Die Informationsdatei „README.TXT“ ist defekt.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
                MessageBox.Show("Die Informationsdatei „README.TXT“ wurde nicht gefunden.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Seiken Densetsu 3 (J) ROM (*.sfc; *.smc; *.swc)|*.sfc;*.smc;*.swc|Alle Dateien (*.*)|*.*";
            // Opens in the directory where the patch and readme files are looked up.
            openFileDialog.InitialDirectory = Directory.GetCurrentDirectory();
            
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                pathTextBox.Text = openFileDialog.FileName;
                startButton.Focus();
            }
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            if (File.Exists(pathTextBox.Text))
            {
                // This call also sets header for the applyIPS call below.
                var md5 = calcMD5(pathTextBox.Text);
                
                if (md5 == "58-EB-D7-CB-F2-8C-EA-DC-03-AE-C4-F4-48-95-6A-0B")
                {
                    // Read-only files are refused here, because applyIPS opens the ROM for
                    // writing.
                    if (!new FileInfo(pathTextBox.Text).IsReadOnly)
                    {
                        if (applyIPS(pathTextBox.Text))
                        {
                            MessageBox.Show("Der Patch wurde erfolgreich installiert.", "Hinweis", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            showReadme();
                        }
                        else
                            MessageBox.Show("Die Installation ist fehlgeschlagen.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                        MessageBox.Show("Das ROM „" + pathTextBox.Text + "“ ist schreibgeschützt.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (md5 == "1E-D5-84-F4-80-7A-D6-29-48-EB-82-B7-B5-D5-CA-0D")
                    MessageBox.Show("Das ROM „" + pathTextBox.Text + "“ hat den Patch bereits installiert.", "Hinweis", MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show("Das original japanische Seiken Densetsu 3 ROM wird benötigt.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
                MessageBox.Show("Das ROM „" + pathTextBox.Text + "“ wurde nicht gefunden.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);

            // Focus returns to Browse after every outcome.
            browseButton.Focus();
        }

        private void infoLabel_Click(object sender, EventArgs e)
        {
            showReadme();
        }
    }

    public partial class readmeForm : System.Windows.Forms.Form
    {
        public readmeForm()
        {
            InitializeComponent();
        }

        private void readmeForm_Load(object sender, EventArgs e)
        {
            // Decodes the file with Encoding.Default.
            readmeTextBox.Text = File.ReadAllText("README.TXT", System.Text.Encoding.Default);
            // Places the caret after the last character, so no text is selected when the box gets
            // focus.
            readmeTextBox.SelectionStart = readmeTextBox.TextLength;
        }
    }
}
