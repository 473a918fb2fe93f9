/*
 * Gives the tests what the running window would supply. It writes files with random names in the
 * temp folder, reaches private instance members by reflection, and pumps Windows messages until a
 * condition holds, so timers such as the fade clock can tick.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Temporary files, private members, key presses and a message pump for the screens.
    /// </summary>
    static class Helpers
    {
        public static string WriteTemp(string extension, params string[] lines)
        {
            // A GUID in "N" form gives a 32-digit hex name, so repeated runs never reuse a file
            // name; nothing here deletes the files.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllLines(path, lines, Encoding.UTF8);
            return path;
        }

        /// <summary>
        /// Only non-public instance members are found. For a public or static name, GetField or
        /// GetMethod returns null and the next call throws NullReferenceException.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Private).GetValue(target);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, Private).Invoke(target, args);
        }

        /// <summary>
        /// A key as the window hands it to the focused screen.
        /// </summary>
        public static void Press(Control screen, Keys key)
        {
            // The empty Message is enough, because the screens look only at the key data; this
            // works without the form having focus.
            Call(screen, "ProcessCmdKey", new Message(), key);
        }

        public static Form Host(Control screen)
        {
            var form = new Form { ClientSize = new Size(640, 480) };
            form.Controls.Add(screen);
            form.Show();
            screen.CreateControl();
            return form;
        }

        public static void PumpUntil(Func<bool> done)
        {
            // A ten-second limit fails the test with "timed out" instead of hanging it.
            var end = DateTime.Now.AddSeconds(10);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                // DoEvents runs the queued messages on this thread, so WinForms timer ticks and
                // BeginInvoke calls run between checks.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
