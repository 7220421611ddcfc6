using System.Diagnostics;
using System.Linq;

namespace SmartAgent.Tests
{
    /// <summary>The windows of the Xvfb display the tests run on, found by name and clicked with xdotool.</summary>
    public static class Desktop
    {
        public static string Xdotool(string args)
        {
            Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string output = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            return output;
        }

        /// <summary>
        /// Waits for a window (a form, a button, a label) with that name, and gives the id of the newest: xdotool
        /// matches names regardless of case, so a dialog captioned "Ok" matches its own "OK" button.
        /// </summary>
        public static string Window(AgentProcess agent, string name)
        {
            string window = "";
            agent.WaitFor(() => (window = Xdotool("search --onlyvisible --name \"^" + name + "$\"")) != "", "the window " + name);
            return window.Split('\n').Last();
        }

        /// <summary>Clicks a window at a point of its own, its top left corner by default.</summary>
        public static void Click(AgentProcess agent, string name, int x = 5, int y = 5)
        {
            Xdotool("mousemove --window " + Window(agent, name) + " " + x + " " + y + " click 1");
        }

        /// <summary>Clicks a dialog's button and waits for the dialog to go.</summary>
        public static void Dismiss(AgentProcess agent, string button)
        {
            string window = Window(agent, button);
            // A dialog just shown may not take the first click yet: click until it goes.
            agent.WaitFor(() =>
            {
                Xdotool("mousemove --window " + window + " 5 5 click 1");
                System.Threading.Thread.Sleep(300);
                return !Xdotool("search --name \"^" + button + "$\"").Split('\n').Contains(window);
            }, "the dialog to close");
        }
    }
}
