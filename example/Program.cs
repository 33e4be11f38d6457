// The game's part: puts the player in a car, creates the script, then runs a frame for each line of input.
using System;
using System.Collections.Generic;
using GTA;
using GTA.Math;

class Program
{
    static void Main()
    {
        Vehicle vehicle = new Vehicle("car");
        Game.Player.Character.CurrentVehicle = vehicle;
        InitialDIntensifies script = new InitialDIntensifies();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            List<Control> held = new List<Control>();
            string cheat = null;
            foreach (string word in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Everything after the last '=' is split on commas, so "vel=1,2,3" gives the three
                // numbers, while a bare control name splits into itself; a bare "cheat" or
                // "vehicle" has no pair[1], and the catch reports that word.
                string[] pair = word.Split('='), numbers = pair[pair.Length - 1].Split(',');
                try
                {
                    switch (pair[0])
                    {
                        case "cheat": cheat = pair[1]; break;
                        // "vehicle=none" only takes the player out of the car; any other kind
                        // builds a new Vehicle, which the later vel and spin words on this line
                        // then change.
                        case "vehicle": Game.Player.Character.CurrentVehicle = pair[1] == "none" ? null : vehicle = new Vehicle(pair[1]); break;
                        case "vel": vehicle.Velocity = new Vector3(float.Parse(numbers[0]), float.Parse(numbers[1]), float.Parse(numbers[2])); break;
                        case "spin": vehicle.RotationVelocity = new Vector3(0, 0, float.Parse(numbers[0])); break;
                        // The whole word has to match a Control name exactly, because the parse is
                        // case-sensitive; any other word throws and is reported.
                        default: held.Add((Control)Enum.Parse(typeof(Control), word)); break;
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine("unknown word: " + word);
                }
            }
            // An empty or fully unknown line still runs one frame, with no cheat and nothing held.
            Host.Frame(script, cheat, held.ToArray());
        }
    }
}
