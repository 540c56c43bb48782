/*
 * Drives an Effects_Scene with timed wait commands and checks what its effect scripts did to its
 * objects. xUnit makes a new test object for each test, so each test starts its own scene at time
 * zero.
 */
using UnityEngine;
using Xunit;

public class EffectsTests
{
    readonly Effects_Scene scene = new Effects_Scene();

    [Fact]
    public void Spent_effects_are_destroyed_or_deactivated_at_the_16_second_check()
    {
        scene.Command("wait 15.8");
        Assert.True(scene.Looped && scene.One_Shot.gameObject.activeSelf);

        scene.Command("wait 0.2");
        // At 16 s a destroyed object compares equal to null, which is why Looped == null is the
        // check, while One_Shot still exists but is inactive.
        Assert.True(scene.Looped == null);
        Assert.True(scene.One_Shot && !scene.One_Shot.gameObject.activeSelf);
    }

    [Fact]
    public void A_looped_effect_stops_after_its_duration_again_each_time_it_is_enabled()
    {
        for (int run = 0; run < 2; run++)
        {
            scene.Command("wait 2.4");
            Assert.True(scene.Looped.IsAlive(true) && scene.Translate.enabled);
            scene.Command("wait 0.2");
            Assert.False(scene.Looped.IsAlive(true) || scene.Translate.enabled);

            // Auto_Stop is switched off around Play and then on again, so the second run must stop
            // the effect anew within the same 2.4 to 2.6 second window.
            scene.Auto_Stop.enabled = false;
            scene.Translate.enabled = true;
            scene.Looped.Play();
            scene.Auto_Stop.enabled = true;
        }
    }

    [Fact]
    public void Auto_rotate_turns_by_its_degrees_a_second()
    {
        scene.Command("wait 0.5");
        // After 0.5 s the forward axis is (0.7071, 0, 0.7071), which is 45 degrees, so the rotator
        // turns 90 degrees a second.
        System.Numerics.Vector3 forward = System.Numerics.Vector3.Transform(System.Numerics.Vector3.UnitZ, scene.Rotator.transform.rotation);
        Assert.Equal(0.7071, forward.X, 0.001);
        Assert.Equal(0.7071, forward.Z, 0.001);
    }

    [Fact]
    public void The_camera_turns_around_its_centre_until_rotating_is_off()
    {
        try
        {
            scene.Command("wait 1");
            Assert.Equal(-5, scene.Camera.transform.position.x, 0.01);
            Assert.Equal(-8.66, scene.Camera.transform.position.z, 0.01);
            // rotating is static, so the finally block restores it for the other tests.
            CFX_Demo_RotateCamera.rotating = false;
            Vector3 stopped = scene.Camera.transform.position;
            scene.Command("wait 1");
            Assert.Equal(stopped, scene.Camera.transform.position);
        }
        finally { CFX_Demo_RotateCamera.rotating = true; }
    }

    [Fact]
    public void The_logo_sets_its_trigger_every_5_seconds()
    {
        // No trigger has come by 4.9 s, and two have come by 10.1 s, at 5 and 10.
        scene.Command("wait 4.9");
        Assert.Empty(scene.Logo.triggers);
        scene.Command("wait 5.2");
        Assert.Equal(new[] { "1", "1" }, scene.Logo.triggers);
    }
}
