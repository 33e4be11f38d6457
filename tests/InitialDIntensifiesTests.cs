/*
 * Tests that drive InitialDIntensifies one frame at a time through Host.Frame and check the lines
 * it writes, which Frame collects by pointing Host.Out at a StringWriter that it clears before
 * each frame. The constructor makes a car moving at 8 on Y the player's vehicle and creates the
 * script. Each frame passes its own cheat and held controls, so a control held in two frames in a
 * row counts as just pressed only in the first.
 */
using System.IO;
using GTA;
using GTA.Math;
using Xunit;
using static GTA.Control;

public class InitialDIntensifiesTests
{
    StringWriter log = new StringWriter();
    Vehicle car = new Vehicle("car") { Velocity = new Vector3(0, 8, 0) };
    InitialDIntensifies script;

    public InitialDIntensifiesTests()
    {
        Host.Out = log;
        Game.Player.Character.CurrentVehicle = car;
        script = new InitialDIntensifies();
    }

    string Frame(string cheat = null, params Control[] held)
    {
        log.GetStringBuilder().Clear();
        Host.Frame(script, cheat, held);
        return log.ToString().Trim();
    }

    [Fact]
    public void CheatsToggleDriftModeAndHelperInAVehicleOnly()
    {
        Assert.Contains("Drift mode: True", Frame("drift"));
        Assert.Equal("notify: ~b~Drift helper: True", Frame("helper"));
        Assert.Contains("Drift mode: False", Frame("drift"));
        Game.Player.Character.CurrentVehicle = null;
        Assert.Equal("", Frame("drift"));
    }

    [Fact]
    public void WeaponControlsTuneTheSlideMultiplierFromZeroToTenInDriftModeOnly()
    {
        Assert.Equal("", Frame(null, PrevWeapon));
        Frame("drift");
        // The assertions expect a start of 0.2 and a step of 0.2, so one raise shows 0.4.
        Assert.Equal("help: Slide multiplier set to 0.4", Frame(null, PrevWeapon));
        Assert.Equal("", Frame(null, PrevWeapon));
        Assert.EndsWith(" to 0.2", Frame(null, NextWeapon));
        string shown = null;
        // Each pass puts an empty frame before the press so that NextWeapon counts as just pressed
        // again; three lowerings from 0.2 go past zero, and the output is expected to stop at 0.
        for (int i = 0; i < 3; i++)
            shown = Frame() + Frame(null, NextWeapon);
        Assert.EndsWith(" to 0", shown);
        // Sixty raises of 0.2 from 0 would reach 12, so ending at 10 shows the upper limit.
        for (int i = 0; i < 60; i++)
            shown = Frame() + Frame(null, PrevWeapon);
        Assert.EndsWith(" to 10", shown);
    }

    [Fact]
    public void GripIsReducedInPulsesWhileACarOrQuadBikeSlidesInDriftMode()
    {
        car.Velocity = new Vector3(3, 10, 0);
        // The car slides sideways here, but drift mode is still off, so no grip change is written.
        Assert.Equal("", Frame() + Frame());
        Assert.Contains("grip reduced", Frame("drift"));
        Assert.Equal("grip restored", Frame());
        // The expected output alternates reduced and restored, with frames in between that write
        // nothing.
        Assert.Equal("grip reduced", Frame() + Frame());
        car.Velocity = new Vector3(0, 10, 0);
        Assert.Equal("grip restored", Frame() + Frame() + Frame());
        car.Velocity = new Vector3(3, 10, 0);
        car.Model.Kind = "bike";
        // A vehicle whose kind is neither car nor quadbike is expected to get no grip changes,
        // even while sliding.
        Assert.Equal("", Frame() + Frame() + Frame());
        car.Model.Kind = "quadbike";
        Assert.StartsWith("grip reduced", Frame() + Frame());
        Assert.EndsWith("grip restored", Frame() + Frame() + Frame("drift"));
        Frame();
        Frame("drift");
        Game.Player.Character.CurrentVehicle = null;
        // The frame after the player leaves the vehicle is still expected to restore the grip.
        Assert.Equal("grip restored", Frame());
    }

    [Fact]
    public void HelperPushesTheVehicleForThrottleBrakeHandbrakeAndSteeringInDriftMode()
    {
        Frame("helper");
        Assert.Equal("", Frame(null, VehicleAccelerate, VehicleMoveLeftOnly));
        Frame("drift");
        Assert.Equal("force 0 0.2 0 at 0 0 0", Frame(null, VehicleAccelerate, VehicleHandbrake));
        Assert.Equal("force 0 -0.2 0 at 0 0 0", Frame(null, VehicleBrake));
        Assert.Equal("force 0 -0.1 0 at 0 0 0", Frame(null, VehicleHandbrake));
        Assert.Equal("force -0.2 0 0 at 0 2 -0.2", Frame(null, VehicleMoveLeftOnly));
        car.RotationVelocity = new Vector3(0, 0, 1);
        // With the car spinning at +1 about Z, holding both steering controls gives a push toward
        // +X instead of -X.
        Assert.Equal("force 0.2 0 0 at 0 2 -0.2", Frame(null, VehicleMoveLeftOnly, VehicleMoveRightOnly));
        car.Velocity = new Vector3(0, 12, 0);
        // At speed 12, throttle is expected to give no push, unlike the earlier frames at speed 8.
        Assert.Equal("", Frame(null, VehicleAccelerate));
        Frame("helper");
        // A second helper cheat turns the helper off, so braking pushes nothing.
        Assert.Equal("", Frame(null, VehicleBrake));
    }
}
