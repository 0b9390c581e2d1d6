/*
 * Copies the image file named by the single command-line argument to the clipboard, exiting with 1
 * on success and 0 otherwise.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ClipboardImage
{
    public class Program
    {
        /// <summary>
        /// Windows Forms clipboard calls require a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // Any failure, such as a missing or unreadable image file, is swallowed and yields
            // exit code 0.
            try
            {
                if (args.Length == 1)
                {
                    Clipboard.SetImage(Image.FromFile(args[0]));
                    return 1;
                }
            }
            catch (Exception)
            {
            }

            return 0;
        }
    }
}
