// Stand-in for the phone: launches the app's MainLauncher activity on the Android stand-in, then reads
// one command a line from standard input and prints the screen after each (see README).
// The app's data folder is kept between runs; `--fresh` starts with an empty one.
using System;
using System.Globalization;
using System.IO;
using Android.App;
using Android.Locations;

namespace BelsaZa.Device
{
    static class Program
    {
        static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "BelsaZa.Device");
            if (Array.IndexOf(args, "--fresh") >= 0 && Directory.Exists(data)) Directory.Delete(data, true);
            Phone.Start(typeof(BelsaZa.Activities.SplashActivity).Assembly, data);
            Console.Write(Phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] word = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (word.Length == 0) continue;
                if (word[0] == "quit") break;
                try
                {
                    Execute(word);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("! " + ex.Message);
                }
                Console.Write(Phone.Screen());
            }
            return 0;
        }

        static void Execute(string[] word)
        {
            switch (word[0])
            {
                case "screen": break;
                case "tap": Phone.Tap(word[1]); break;
                case "type": Phone.Type(word[1], word.Length > 2 ? word[2] : ""); break;
                case "pick": Phone.Pick(word[1], int.Parse(word[2])); break;
                case "menu": Phone.Menu(word[1]); break;
                case "dialog": Phone.Dialog(word[1]); break;
                case "back": Phone.Back(); break;
                case "notification": Phone.Notification(int.Parse(word[1])); break;
                case "wait": Phone.Wait(int.Parse(word[1])); break;
                case "gps" when word[1] == "off" || word[1] == "on":
                    DeviceGps.Enabled = word[1] == "on";
                    break;
                case "gps":
                    string[] position = string.Join(" ", word, 1, word.Length - 1).Split(' ');
                    DeviceGps.Fix(double.Parse(position[0], CultureInfo.InvariantCulture), double.Parse(position[1], CultureInfo.InvariantCulture),
                        position.Length > 2 ? float.Parse(position[2], CultureInfo.InvariantCulture) : 5f);
                    Phone.Run();
                    break;
                default: throw new ArgumentException("unknown command " + word[0]);
            }
        }
    }
}
