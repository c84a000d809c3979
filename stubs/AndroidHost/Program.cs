// Stand-in for the Android head of RALVAVIK (RALVAVIKDroid: its MainActivity and the Xamarin.Forms Android
// renderer), which this machine can neither build nor run. A console program: it sets up Xamarin.Forms with stand-in
// platform services (HostPlatform, MainLoop), loads the app as LoadApplication(new App()) does, prints the page on
// screen and takes typed commands for taps, text, values, swipes, long presses, the toolbar, the side menu and back
// (Screen), and prints each alert, action sheet and prompt and reads its answer.
//   AndroidHost [Android|iOS]     (RuntimePlatform; Android when not given)
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;

namespace AndroidHost
{
    static class Program
    {
        const string Help =
@"show            print the screen again
tap N           tap button, cell, switch or check box N
type N TEXT     type TEXT into entry N (and press Enter)
set N VALUE     slider or stepper value, picker choice (its text or number), switch on/off
swipe N [K]     list the swipe actions of item N, or run action K
long N [K]      list the long-press actions of item N, or run action K
tool N          toolbar item tN
page N          show page N of a paged screen (the rooms)
menu            open or close the side menu
back            the back button
wait S          let S seconds pass
help            this list
quit            leave
A dialog is answered with the number or text of a button; a prompt with the text (or its Cancel button).";

        static HostPlatform _host;
        static readonly Queue<HostDialog> _dialogs = new Queue<HostDialog>();
        static HostDialog _printed;

        static int Main(string[] args)
        {
            var platform = args.Length > 0 && args[0].Equals("ios", StringComparison.OrdinalIgnoreCase) ? Device.iOS : Device.Android;
            _host = HostPlatform.Start(platform);
            _host.DialogShown += d =>
            {
                _dialogs.Enqueue(d);
                if (_dialogs.Count == 1) PrintDialog();
            };
            Console.WriteLine("RALVAVIK on the stand-in " + platform + " host; help lists the commands");
            _host.LoadApplication(() => new RALVAVIK.App());
            var screen = new Screen(_host);
            Settle(screen);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                string cmd = words.Length > 0 ? words[0].ToLowerInvariant() : "";
                bool dialog = _host.Loop.Invoke(() => _dialogs.Count > 0);
                if (cmd == "quit") break;
                if (cmd == "help") { Console.WriteLine(Help); continue; }
                if (cmd == "wait")
                {
                    Thread.Sleep(TimeSpan.FromSeconds(words.Length > 1 && double.TryParse(words[1], out double s) ? s : 1));
                }
                else if (cmd != "")
                {
                    string said = _host.Loop.Invoke(() => dialog
                        ? Answer(line.Trim())
                        : screen.Run(cmd, words.Length > 1 ? words[1] : null, words.Length > 2 ? words[2] : null));
                    if (said != null) { Console.WriteLine(said); continue; }
                }
                Settle(screen);
            }
            _host.Loop.Quit();
            return 0;
        }

        // lets the app's work run out, then prints the dialog waiting or else the screen
        static void Settle(Screen screen)
        {
            Thread.Sleep(300);
            _host.Loop.Invoke(() =>
            {
                if (_dialogs.Count == 0) Console.Write(screen.Print());
                else if (_dialogs.Peek() != _printed) PrintDialog();
            });
        }

        static void PrintDialog()
        {
            var d = _printed = _dialogs.Peek();
            Console.WriteLine("-- " + d.Kind + ": " + d.Title);
            if (!string.IsNullOrEmpty(d.Message)) Console.WriteLine("   " + d.Message.Replace("\n", "\n   "));
            if (d.Kind == "prompt") Console.WriteLine("   type the text" + (d.InitialValue == null ? "" : " (now \"" + d.InitialValue + "\")") + ", or " + string.Join(" / ", d.Choices));
            else Console.WriteLine("   answer: " + string.Join("   ", ChoiceList(d)));
        }

        static IEnumerable<string> ChoiceList(HostDialog d)
        {
            for (int i = 0; i < d.Choices.Count; i++) yield return (i + 1) + " " + d.Choices[i];
        }

        static string Answer(string line)
        {
            var d = _dialogs.Peek();
            string choice = d.Kind == "prompt" ? (line.Equals(d.Choices[d.Choices.Count - 1], StringComparison.OrdinalIgnoreCase) ? d.Choices[d.Choices.Count - 1] : line)
                : Screen.Pick(d.Choices, line);
            if (choice == null) return "answer with a number: " + string.Join("   ", ChoiceList(d));
            _dialogs.Dequeue();
            d.Answer(choice);
            return null;
        }
    }
}
