/*
 * Makes the player's car slide by switching its reduced-grip flag on and off in short timed
 * pulses, with typed cheat strings turning the mode and an optional helper on or off. Each tick,
 * OnTick first restores grip and stops if the player has no usable vehicle. It then handles the
 * cheats, the weapon-scroll tuning and the helper forces, and last runs the timed pulse. The pulse
 * state lives in GripReduced and NextPulseTime: grip stays reduced for ExtraNoGripInterval
 * milliseconds, then is restored for interval milliseconds.
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;
using System.Windows.Forms;
using Control = GTA.Control;

public class InitialDIntensifies : Script
{
    /// <summary>
    /// Game time in milliseconds that must pass before the pulse may toggle grip again.
    /// </summary>
    int NextPulseTime;
    bool Tractionhack;
    /// <summary>
    /// True while this script has left grip reduced, so it can be restored later.
    /// </summary>
    bool GripReduced;
    bool DriftHelper;
    /// <summary>
    /// Milliseconds each no-grip pulse lasts, stepped by 2 between 0 and 100; shown to the player
    /// times 0.1, so 20 reads as 2.
    /// </summary>
    int ExtraNoGripInterval = 2;
    /// <summary>
    /// Milliseconds grip stays restored between pulses.
    /// </summary>
    int interval = 20;    
    bool SubtitleWhileDrifting = true;

    Keys Key1 = Keys.A;
    Keys Key2 = Keys.D;

    public InitialDIntensifies()
    {
        // Keys missing from the file keep the defaults given here.
        ScriptSettings Conf = GTA.ScriptSettings.Load("scripts\\DriftOnDemand.ini");
        if (Conf != null)
        {
            SubtitleWhileDrifting = Conf.GetValue<bool>("SETTINGS", "SubtitleWhileDrifting", true);
            Key1 = Conf.GetValue<Keys>("SETTINGS", "Key1", Keys.A);   
            Key2 = Conf.GetValue<Keys>("SETTINGS", "Key2", Keys.D);
        }
        Tick += OnTick;        
	}
    
    void OnTick(object sender, EventArgs e)
    {
        Vehicle CurrentVehicle = Game.Player.Character.CurrentVehicle;        
        #region Basic Settings
        if (!CanWeUse(CurrentVehicle))
        {
            // Leaving the car mid-pulse could leave it with reduced grip, so grip is restored on
            // the last vehicle.
            if (GripReduced)
                Function.Call(Hash.SET_VEHICLE_REDUCE_GRIP, GetLastVehicle(Game.Player.Character), false);
            GripReduced = false;
            return;
        }

        if (WasCheatStringJustEntered("drift"))
        {
            Tractionhack = !Tractionhack;
            UI.Notify("~b~Drift mode: " + Tractionhack.ToString());
            UI.Notify("Use ~y~WeaponNext~w~ and ~y~WeaponPrevious~w~ to finetune it.");
        }
        if (WasCheatStringJustEntered("helper"))
        {
            DriftHelper = !DriftHelper;
            UI.Notify("~b~Drift helper: " + DriftHelper.ToString());
        }
        #endregion      
        
        if (Tractionhack)
        {            
            // Each press moves the multiplier one step, for example 2 to 4, shown as 0.2 to 0.4;
            // at 100 the value stays put.
            if (Game.IsControlJustPressed(2, Control.PrevWeapon))
            {
                Game.DisableControlThisFrame(2, Control.PrevWeapon);
                if (ExtraNoGripInterval < 100)
                {
                    ExtraNoGripInterval += 2;
                }
                DisplayHelpTextThisFrame("Slide multiplier set to " + (ExtraNoGripInterval * 0.1f));
            }
            if (Game.IsControlJustPressed(2, Control.NextWeapon))
            {
                Game.DisableControlThisFrame(2, Control.NextWeapon);
                if (ExtraNoGripInterval > 0)
                {
                    ExtraNoGripInterval -= 2;
                }
                DisplayHelpTextThisFrame("Slide multiplier set to " + (ExtraNoGripInterval * 0.1f));
            }
        }

        #region "Helper"
        // GET_ENTITY_SPEED_VECTOR with true gives velocity relative to the car, so X is sideways
        // and Y is forward; the forces below use the same frame.
        if(Tractionhack && DriftHelper)
        {            
            if (Game.IsControlPressed(2, Control.VehicleAccelerate))
            {
                // Pushes forward while the car is slow, under 10, or sliding sideways faster than
                // 2.
                if (GetLastVehicle(Game.Player.Character).Speed < 10 || Math.Abs(Function.Call<Vector3>(Hash.GET_ENTITY_SPEED_VECTOR, GetLastVehicle(Game.Player.Character), true).X) > 2)                    
                    Function.Call(Hash.APPLY_FORCE_TO_ENTITY, GetLastVehicle(Game.Player.Character), 3, 0.0f, 0.2f, 0.0f, 0.0f, 0.0f, 0.0f, 0, true, true, true, true, true);
                    
            }
            if (Game.IsControlPressed(2, Control.VehicleBrake) && GetLastVehicle(Game.Player.Character).Speed > 2)
            {
                Function.Call(Hash.APPLY_FORCE_TO_ENTITY, GetLastVehicle(Game.Player.Character), 3, 0.0f, -0.2f, 0.0f, 0.0f, 0.0f, 0.0f, 0, true, true, true, true, true);
            }

            if (Game.IsControlPressed(2, Control.VehicleHandbrake) && !Game.IsControlPressed(2,Control.VehicleAccelerate))
            {
                // Drag of 5% against the local velocity, with the forward part cut to a quarter: a
                // velocity of (4, 20) gives a force of (-0.2, -0.25).
                Vector3 Dir = -0.05f * Function.Call<Vector3>(Hash.GET_ENTITY_SPEED_VECTOR, GetLastVehicle(Game.Player.Character), true);
                Function.Call(Hash.APPLY_FORCE_TO_ENTITY, GetLastVehicle(Game.Player.Character), 3, Dir.X, Dir.Y/4, 0.0f, 0.0f, 0.0f, 0.0f, 0, true, true, true, true, true);
            }
            if (GetLastVehicle(Game.Player.Character).Speed > 5)
            {
                if (Function.Call<Vector3>(Hash.GET_ENTITY_SPEED_VECTOR, GetLastVehicle(Game.Player.Character), true).Y > 0)
                {
                    // Force applied 2 ahead of the centre, which turns the car; it stops once yaw
                    // rate reaches 0.8, so the spin stays limited.
                    if (Game.IsControlPressed(2, Control.VehicleMoveLeftOnly) && (Function.Call<Vector3>(Hash.GET_ENTITY_ROTATION_VELOCITY, GetLastVehicle(Game.Player.Character)).Z < 0.8f))
                    {
                        Function.Call(Hash.APPLY_FORCE_TO_ENTITY, GetLastVehicle(Game.Player.Character), 3, -0.2f, 0.0f, 0.0f, 0.0f, 2.0f, -0.2f, 0, true, true, true, true, true);
                    }
                    if (Game.IsControlPressed(2, Control.VehicleMoveRightOnly) && (Function.Call<Vector3>(Hash.GET_ENTITY_ROTATION_VELOCITY, GetLastVehicle(Game.Player.Character)).Z > -0.8f))
                    {
                        Function.Call(Hash.APPLY_FORCE_TO_ENTITY, GetLastVehicle(Game.Player.Character), 3, 0.2f, 0.0f, 0.0f, 0.0f, 2.0f, -0.2f, 0, true, true, true, true, true);
                    }
                }                
            }
        }
        #endregion
        if (Game.GameTime > NextPulseTime)
        {                        
            NextPulseTime = Game.GameTime + interval;
            // Runs when GripReduced is set even if drift mode is off, so switching the mode off
            // still restores grip.
            if (Tractionhack || GripReduced)
            {
                if (CurrentVehicle.Model.IsCar || CurrentVehicle.Model.IsQuadbike)
                {
                    if (GripReduced)
                    {
                        NextPulseTime = Game.GameTime + interval;
                        Function.Call(Hash.SET_VEHICLE_REDUCE_GRIP, CurrentVehicle, false);
                        GripReduced = !GripReduced;
                    }
                    else if (Math.Abs(Function.Call<Vector3>(Hash.GET_ENTITY_SPEED_VECTOR, CurrentVehicle, true).Normalized.X) > 0.05f)
                    {
                        // With the default of 2, grip comes back on the first tick after 2 ms.
                        NextPulseTime = Game.GameTime + ExtraNoGripInterval;
                        Function.Call(Hash.SET_VEHICLE_REDUCE_GRIP, CurrentVehicle, true);
                        GripReduced = !GripReduced;
                    }
                }
            }
        }
    }   
    private bool CanWeUse(Entity entity)
    {
        if (entity == null)
            return false;
        if (!entity.Exists())
            return false;
        return true;
    }

    /// <summary>
    /// Compares the hash of the given text with the cheat string the player just typed.
    /// </summary>
    public static bool WasCheatStringJustEntered(string cheat)
    {
        return Function.Call<bool>(Hash.HAS_CHEAT_STRING_JUST_BEEN_ENTERED, Game.GenerateHash(cheat));
    }
    /// <summary>
    /// The added 1 treats the native's upper bound as exclusive, so max itself can be returned.
    /// </summary>
    int RandomInt(int min, int max)
    {
        max = max + 1;
        return Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, min, max);
    }

    /// <summary>
    /// The help text shows for a single frame, so callers must call this every frame they want it
    /// shown.
    /// </summary>
    private void DisplayHelpTextThisFrame(string text)
    {
        Function.Call(Hash.SET_TEXT_COMPONENT_FORMAT, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
        Function.Call(Hash.DISPLAY_HELP_TEXT_FROM_STRING_LABEL, 0, 0, 1, -1);
    }
    Vehicle GetLastVehicle(Ped ped)
    {        
        // Asks first for the car the ped is in or last used, then only for the current car.
        if (Function.Call<Vehicle>(Hash.GET_VEHICLE_PED_IS_IN, ped, true) != null)
        {
            return Function.Call<Vehicle>(Hash.GET_VEHICLE_PED_IS_IN, ped, true);
        }
        if (Function.Call<Vehicle>(Hash.GET_VEHICLE_PED_IS_IN, ped, false) != null)
        {
            return Function.Call<Vehicle>(Hash.GET_VEHICLE_PED_IS_IN, ped, false);
        }
        return null;
    }
}
