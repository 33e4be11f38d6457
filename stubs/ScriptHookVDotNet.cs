// Stand-in for GTA V and ScriptHookVDotNet (v2 API): the members InitialDIntensifies calls, on a small world state
// that the game's part (example/, tests/) sets each frame. Each effect is a line on Host.Out.
using System;
using System.Collections.Generic;
using System.IO;
using GTA.Math;

namespace GTA
{
    public static class Host
    {
        public static TextWriter Out = Console.Out;
        internal static HashSet<Control> Held = new HashSet<Control>(), Before, Disabled = new HashSet<Control>();
        internal static string Cheat, HelpText;

        public static void Frame(Script script, string cheat, params Control[] held)
        {
            Before = Held;
            Held = new HashSet<Control>(held);
            Disabled.Clear();
            Cheat = cheat;
            Game.GameTime += 16;
            script.RaiseTick();
        }
    }

    public abstract class Script
    {
        public event EventHandler Tick;

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
    }

    public class ScriptSettings
    {
        Dictionary<string, string> values = new Dictionary<string, string>();

        public static ScriptSettings Load(string filename)
        {
            ScriptSettings settings = new ScriptSettings();
            string path = filename.Replace('\\', '/'), section = "";
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string[] pair = line.Trim().Split('=');
                if (pair[0].StartsWith("["))
                    section = pair[0].Trim('[', ']');
                else if (pair.Length == 2)
                    settings.values[section + "]" + pair[0].Trim()] = pair[1].Trim();
            }
            return settings;
        }

        public T GetValue<T>(string section, string name, T defaultvalue)
        {
            try
            {
                string value = values[section + "]" + name];
                return (T)(typeof(T).IsEnum ? Enum.Parse(typeof(T), value, true) : Convert.ChangeType(value, typeof(T)));
            }
            catch (Exception)
            {
                return defaultvalue;
            }
        }
    }

    public enum Control { PrevWeapon, NextWeapon, VehicleAccelerate, VehicleBrake, VehicleHandbrake, VehicleMoveLeftOnly, VehicleMoveRightOnly }

    public static class Game
    {
        public static Player Player = new Player();
        public static int GameTime;

        public static bool IsControlPressed(int index, Control control) => Host.Held.Contains(control) && !Host.Disabled.Contains(control);
        public static bool IsControlJustPressed(int index, Control control) => IsControlPressed(index, control) && !Host.Before.Contains(control);
        public static void DisableControlThisFrame(int index, Control control) => Host.Disabled.Add(control);

        public static int GenerateHash(string input)
        {
            uint hash = 0;
            foreach (char c in input.ToLowerInvariant())
            {
                hash += c;
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            hash += hash << 3;
            hash ^= hash >> 11;
            return (int)(hash + (hash << 15));
        }
    }

    public static class UI
    {
        /// <summary>
        /// Writes a line to Host.Out, where ScriptHookVDotNet would post an on-screen notification.
        /// </summary>
        public static void Notify(string message) => Host.Out.WriteLine("notify: " + message);
    }

    public class Player
    {
        public Ped Character = new Ped();
    }

    public class Entity
    {
        /// <summary>
        /// Always true in this stub, whereas ScriptHookVDotNet asks the game whether the entity
        /// still exists.
        /// </summary>
        public bool Exists() => true;
    }

    public class Ped : Entity
    {
        Vehicle current;
        internal Vehicle Last;

        public Vehicle CurrentVehicle
        {
            get => current;
            set { current = value; Last = value ?? Last; }
        }
    }

    public class Vehicle : Entity
    {
        public Model Model;
        public Vector3 Velocity, RotationVelocity;

        public Vehicle(string kind) => Model.Kind = kind;
        public float Speed => Velocity.Length();
    }

    public struct Model
    {
        public string Kind;
        /// <summary>
        /// Compares the stub's Kind text, where ScriptHookVDotNet asks the game about the model.
        /// </summary>
        public bool IsCar => Kind == "car";
        public bool IsQuadbike => Kind == "quadbike";
    }
}

namespace GTA.Math
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x; Y = y; Z = z;
        }

        public Vector3 Normalized => (1 / Length()) * this;
        internal float Length() => (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);
        public static Vector3 operator *(float scale, Vector3 vector) => new Vector3(scale * vector.X, scale * vector.Y, scale * vector.Z);
    }
}

namespace GTA.Native
{
    public enum Hash
    {
        APPLY_FORCE_TO_ENTITY, ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, DISPLAY_HELP_TEXT_FROM_STRING_LABEL,
        GET_ENTITY_ROTATION_VELOCITY, GET_ENTITY_SPEED_VECTOR, GET_RANDOM_INT_IN_RANGE, GET_VEHICLE_PED_IS_IN,
        HAS_CHEAT_STRING_JUST_BEEN_ENTERED, SET_TEXT_COMPONENT_FORMAT, SET_VEHICLE_REDUCE_GRIP
    }

    public static class Function
    {
        public static void Call(Hash hash, params object[] arguments) => Call<object>(hash, arguments);

        public static T Call<T>(Hash hash, params object[] arguments)
        {
            Vehicle vehicle = arguments[0] as Vehicle;
            Ped ped = arguments[0] as Ped;
            switch (hash)
            {
                case Hash.HAS_CHEAT_STRING_JUST_BEEN_ENTERED:
                    return (T)(object)(Host.Cheat != null && Game.GenerateHash(Host.Cheat) == (int)arguments[0]);
                case Hash.GET_ENTITY_SPEED_VECTOR:
                    return (T)(object)vehicle.Velocity;
                case Hash.GET_ENTITY_ROTATION_VELOCITY:
                    return (T)(object)vehicle.RotationVelocity;
                case Hash.GET_VEHICLE_PED_IS_IN:
                    return (T)(object)(ped.CurrentVehicle ?? ((bool)arguments[1] ? ped.Last : null));
                case Hash.SET_VEHICLE_REDUCE_GRIP:
                    Host.Out.WriteLine((bool)arguments[1] ? "grip reduced" : "grip restored");
                    break;
                // Only logs the force and offset arguments at indices 2 to 7, unlike the game
                // native, which actually pushes the entity.
                case Hash.APPLY_FORCE_TO_ENTITY:
                    Host.Out.WriteLine("force {2} {3} {4} at {5} {6} {7}", arguments);
                    break;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                    Host.HelpText = (string)arguments[0];
                    break;
                case Hash.DISPLAY_HELP_TEXT_FROM_STRING_LABEL:
                    Host.Out.WriteLine("help: " + Host.HelpText);
                    break;
            }
            // Hashes without a case here, GET_RANDOM_INT_IN_RANGE among them, give default(T), so
            // that call yields 0 instead of a random number from the game.
            return default(T);
        }
    }
}
