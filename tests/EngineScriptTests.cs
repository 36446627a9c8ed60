/*
 * Builds small scenes by hand for single game scripts, steps the engine by frames or by game time,
 * and then checks the transforms, colours, lights and text the scripts produced. Scene resets the
 * engine and creates objects between BeginBuild and EndBuild; Make adds a named object with one
 * component and lets the caller set its fields inside that build. The assembly attribute turns off
 * xUnit's parallel runs, because every test drives the one shared engine and its scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The scripts that need only the engine, each driven over frames as a scene would hold it.</summary>
public class EngineScriptTests
{
    /// <summary>
    /// The wire callback runs right after AddComponent, so fields are set before any frame is
    /// stepped; the name matters wherever a test or script finds the object with GameObject.Find.
    /// </summary>
    static T Make<T>(string name, System.Action<T> wire = null) where T : Component
    {
        GameObject go = new GameObject(name);
        T c = go.AddComponent<T>();
        wire?.Invoke(c);
        return c;
    }

    static void Scene(System.Action build)
    {
        // The engine is reset before each build, and EndBuild closes the build before the caller
        // steps any frames.
        Engine.Reset();
        Engine.BeginBuild();
        build();
        Engine.EndBuild();
    }

    [Fact]
    public void AmmoBarFillsToItsShareAndTurnsRedWhenLow()
    {
        AmmoBarTween bar = null;
        Scene(() =>
        {
            GameObject back = new GameObject("AmmoBar", typeof(RectTransform));
            GameObject fill = new GameObject("AmmoFill", typeof(RectTransform));
            fill.AddComponent<Image>();
            bar = fill.AddComponent<AmmoBarTween>();
            bar.ammoBar = back;
        });
        GameHost.Frames(2);
        // After two frames the bar has taken its total ammo count as 200.
        Assert.Equal(200, bar.totalAmmoCount);
        // Three drops, each given 60 frames to tween; the last one, 40 of 200, leaves a fill share
        // of 0.2.
        foreach (int ammo in new[] { 130, 70, 40 }) { bar.TweenAmmoBar(ammo); GameHost.Frames(60); }
        Assert.Equal(0.2f, bar.currentAmmoFillWidth, 3);
        Assert.Equal(Color.red, bar.GetComponent<Image>().color);
        // The bound is 0.3 × 0.25 of the screen width, so a fill at the 0.2 share stays inside it.
        Assert.True(bar.GetComponent<RectTransform>().sizeDelta.x < Screen.width * 0.3f * 0.25f);
        // 41 rounds are more than the 40 left, so the bar refuses to fire.
        Assert.False(bar.HaveAmmoToFire(41));

        // A refill takes the warning colour away; a drop of more than half the bar still shrinks it.
        bar.TweenFullAmmoBar(); GameHost.Frames(60);
        Assert.Equal(Color.white, bar.GetComponent<Image>().color);
        // 50 of 200 is a 0.25 share, under the 0.3 × 0.3 bound.
        bar.TweenAmmoBar(50); GameHost.Frames(60);
        Assert.True(bar.GetComponent<RectTransform>().sizeDelta.x < Screen.width * 0.3f * 0.3f);
    }

    [Fact]
    public void TextAlphaPulsesBetweenItsBounds()
    {
        Text text = null;
        // Alpha starts at 0.5, between the two bounds checked below.
        Scene(() => { text = Make<Text>("Pulse", t => t.color = new Color(1, 1, 1, 0.5f)); text.gameObject.AddComponent<PulsingTextAlpha>(); });
        float min = 1f, max = 0f;
        // Alpha is sampled over 600 frames; min starts at 1 and max at 0, so the first sample
        // replaces both.
        for (int i = 0; i < 600; i++) { GameHost.Frames(1); min = Mathf.Min(min, text.color.a); max = Mathf.Max(max, text.color.a); }
        Assert.InRange(max, 0.7f, 0.9f);
        Assert.InRange(min, 0.1f, 0.3f);
    }

    [Fact]
    public void MarkedHealthPipBlinksAndUnmarkedRestores()
    {
        HealthPip pip = null;
        // The pip's Image is made first and found by name, so it is already on the object when
        // HealthPip is added.
        Scene(() => { Make<Image>("Pip", i => i.color = Color.green); pip = GameObject.Find("Pip").AddComponent<HealthPip>(); });
        GameHost.Frames(1);
        pip.Mark(true);
        GameHost.Frames(40);
        // After 40 frames of blinking, alpha has dropped below 0.7.
        Assert.True(pip.GetComponent<Image>().color.a < 0.7f);
        pip.Mark(false);
        GameHost.Frames(1);
        // Unmarking restores the original full green within one frame.
        Assert.Equal(Color.green, pip.GetComponent<Image>().color);
    }

    [Fact]
    public void PlayerTurnTextShowsAndClears()
    {
        PlayerTurnEffect effect = null;
        Scene(() => { Make<Text>("PlayerTurn"); effect = GameObject.Find("PlayerTurn").AddComponent<PlayerTurnEffect>(); });
        effect.isShown = true;
        // After three frames the text reads PLAYER TURN and is still fading in, with alpha under
        // 1.
        GameHost.Frames(3);
        Assert.Equal("PLAYER TURN", effect.GetComponent<Text>().text);
        Assert.True(effect.GetComponent<Text>().color.a < 1f);
        effect.isShown = false;
        GameHost.Frames(1);
        // Hiding it empties the text within one frame.
        Assert.Equal("", effect.GetComponent<Text>().text);
    }

    [Fact]
    public void ShipsDriftSpinAndSitInTheHangar()
    {
        SpaceDrift drift = null; SpaceStationRotation station = null; HangarShipBehavior hangar = null;
        Scene(() =>
        {
            drift = Make<SpaceDrift>("Drifter");
            station = Make<SpaceStationRotation>("Station");
            hangar = Make<HangarShipBehavior>("HangarShip");
        });
        // After three seconds the drifter has moved only along x, staying within ±4; the station
        // has turned to between 100 and 140 degrees about y; the hangar ship sits at a fixed spot.
        GameHost.Wait(3f);
        Assert.NotEqual(0f, drift.transform.position.x);
        Assert.InRange(drift.transform.position.x, -4f, 4f);
        Assert.Equal(0f, drift.transform.position.y);
        Assert.InRange(station.transform.eulerAngles.y, 100f, 140f);
        Assert.Equal(new Vector3(-19f, 10f, 0f), hangar.transform.position);
    }

    [Fact]
    public void ThrusterLightPulsesOnItsTimers()
    {
        Light light = null;
        Scene(() => { light = Make<Light>("Thruster"); light.gameObject.AddComponent<ThrusterLightPulseTimer>(); });
        // At 2.2 seconds the light is at 8, and one second later it is at 3.
        GameHost.Wait(2.2f);
        Assert.Equal(8f, light.intensity);
        GameHost.Wait(1f);
        Assert.Equal(3f, light.intensity);
    }

    [Fact]
    public void CamerasFollowTheirTargets()
    {
        SquadSelectionCameraTrack track = null; ShoulderCamera shoulder = null; Transform marine = null, cam = null;
        Scene(() =>
        {
            marine = new GameObject("Marine").transform;
            marine.position = new Vector3(2f, 0f, 3f);
            cam = new GameObject("Cam").transform;
            track = Make<SquadSelectionCameraTrack>("SquadCam", t => t.target = marine);
            shoulder = Make<ShoulderCamera>("Shoulder", s => { s.cameraTransform = cam; s.target = marine; });
        });
        // TrackTarget starts the move, and after six seconds the squad camera is within 0.01 of
        // the marine plus (0, 0.9, -0.9).
        track.TrackTarget();
        GameHost.Wait(6f);
        Assert.True(Vector3.Distance(track.transform.position, marine.position + new Vector3(0f, 0.9f, -0.9f)) < 0.01f);
        // The shoulder camera sits exactly at the marine plus (0, 1.5, -1.5).
        Assert.Equal(marine.position + new Vector3(0f, 1.5f, -1.5f), cam.position);
    }

    [Fact]
    public void ShieldPipsRenderAndDestroyedShipGoesInactive()
    {
        ShipResources ship = null;
        Scene(() =>
        {
            GameObject pips = new GameObject("Pips"); pips.AddComponent<TextMesh>();
            ship = Make<ShipResources>("Ship", s => { s.shieldPipsObject = pips; s.shieldPips = 3; });
        });
        GameHost.Frames(2);
        // Three shield pips are drawn as three slashes in the TextMesh.
        Assert.Equal("///", GameObject.Find("Pips").GetComponent<TextMesh>().text);
        // Taking 5 pips from the 3 it holds destroys the ship, which goes inactive within five
        // frames.
        ship.ModifyShieldPips(-5);
        GameHost.Frames(5);
        Assert.False(ship.gameObject.activeSelf);
    }

    [Fact]
    public void LinuxInputFieldDropsTheDoubledCharacter()
    {
        InputField field = null; Text shown = null;
        Scene(() =>
        {
            field = Make<InputField>("Input");
            shown = Make<Text>("InputText");
            Make<InputFieldController>("Controller", c => { c.inputField = field; c.inputText = shown; });
        });
        GameHost.Frames(1);
        // The first character set after the controller starts is dropped, and the next one is
        // kept.
        field.text = "a";
        Assert.Equal("", field.text);
        field.text = "b";
        Assert.Equal("b", field.text);
    }

    [Fact]
    public void GuardIdleAnimationsStartOutOfStep()
    {
        Animation anim = null;
        Scene(() =>
        {
            GameObject guard = new GameObject("Guard");
            // The Animation sits on a child with this exact name, under the object that gets the
            // handler.
            GameObject model = new GameObject("SM2_Marine_Skeleton");
            model.transform.parent = guard.transform;
            anim = model.AddComponent<Animation>();
            anim.AddClip(new AnimationClip(), "Idle");
            anim.AddClip(new AnimationClip(), "Look");
            guard.AddComponent<GuardAnimationHandler>();
        });
        GameHost.Frames(1);
        // Every clip's start time lies between 0 and 10 seconds and not all of them are zero, so
        // the idles are out of step.
        Assert.All(anim.states, s => Assert.InRange(s.time, 0f, 10f));
        Assert.NotEqual(0f, anim.states.Sum(s => s.time));
    }

    [Fact]
    public void StatusFloaterFollowsItsTargetThenHides()
    {
        StatusFaceCamera floater = null; GameObject target = null;
        Scene(() =>
        {
            // A separate object named StatusEffectFloater holds the TextMesh whose text the
            // floater sets.
            new GameObject("StatusEffectFloater").AddComponent<TextMesh>();
            Camera cam = Make<Camera>("Main Camera");
            cam.transform.position = new Vector3(0f, 10f, -10f);
            target = new GameObject("Target");
            floater = Make<StatusFaceCamera>("Floater", f => f.cameraToLookAt = cam);
        });
        GameHost.Frames(1);
        floater.target = target;
        floater.status = "STUNNED";
        // After one second the text shows the status and the floater sits above the target.
        GameHost.Wait(1f);
        Assert.Equal("STUNNED", GameObject.Find("StatusEffectFloater").GetComponent<TextMesh>().text);
        Assert.True(floater.transform.position.y > 0.5f);
        GameHost.Wait(1f);
        // After another second the floater drops its target and moves above y 99999, out of sight.
        Assert.Null(floater.target);
        Assert.True(floater.transform.position.y > 99999f);
    }

    [Fact]
    public void TargetTrackerSitsOverItsTargetOnScreen()
    {
        TacticalTargetTracker tracker = null; Transform target = null;
        Scene(() =>
        {
            Camera cam = Make<Camera>("Main Camera");
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0f, 0f, -10f);
            target = new GameObject("Enemy").transform;
            tracker = Make<TacticalTargetTracker>("Tracker", t => { t.target = target; t.xOffset = 1; });
        });
        GameHost.Frames(2);
        // With the target at the origin and the camera 10 units back, the target projects to the
        // screen centre at depth 10; the expected spot is that centre shifted 60 pixels right and
        // 30 up with xOffset 1.
        Assert.Equal(new Vector3(Screen.width / 2f + 60f, Screen.height / 2f + 30f, 10f), tracker.transform.position);
    }
}
