/*
 * Checks small pieces on their own: the pad reader, the camera shake, the mother ship and pedestal
 * motion, the title sprite swap, HSB colour conversion and blending, and the bullet helpers. Pad
 * tests start TSMain, plug named pads into numbered host slots, set raw axes and buttons by their
 * input names and then run a frame before reading. The colour and bullet tests build their objects
 * directly, without a level.
 */
using System.Collections.Generic;
using BulletMLLib;
using Fenrirex.BulletML;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PiecesTests : EngineTest
{
    /// <summary>
    /// Device names passed to Host.Pad. The two names select different button and axis layouts, as
    /// the layout test shows.
    /// </summary>
    const string Xbox = "XBOX 360 For Windows";
    const string Shield = "NVIDIA Corporation NVIDIA Controller v01";

    /// <summary>
    /// An empty manager, used only so that bullets can be constructed.
    /// </summary>
    class Manager : IBulletManager { }

    /// <summary>
    /// Host slots start at 1, matching the joystick numbers in the input names, while PadController
    /// numbers pads from 0: slot 1 is pad 0.
    /// </summary>
    PadController StartPads(params string[] names)
    {
        Start("TSMain");
        for (int i = 0; i < names.Length; i++)
            Host.Pad(i + 1, names[i]);
        return Get<PadController>("Pads");
    }

    [Fact]
    public void PadReadsButtonsAndSticksOfAPluggedInPad()
    {
        PadController pads = StartPads(Xbox);
        // Input names carry the joystick number, so "1_X axis" feeds pad 0's left stick X.
        Host.Button("joystick 1 button 0", true);
        Host.Axis("1_X axis", 0.5f);
        Host.Frame();

        Assert.Equal(1, pads.PadCount());
        Assert.True(pads.KnownPad(0));
        Assert.True(pads.isDown(0, ControllerButtons.BUTA));
        Assert.True(pads.isPressed(ControllerButtons.BUTA));
        Assert.False(pads.isDown(0, ControllerButtons.BUTB));
        Assert.Equal(0.5f, pads.getAnalog(0, ControllerAnalogs.LEFTX));
    }

    [Fact]
    public void PadSticksSnapToZeroInsideTheDeadZoneButTriggersDoNot()
    {
        PadController pads = StartPads(Xbox);
        // The sticks read 0 at a magnitude of 0.19 but pass 0.21 unchanged, so the dead zone ends
        // between those two values. The trigger on the 9th axis keeps 0.1.
        Host.Axis("1_X axis", 0.19f);
        Host.Axis("1_Y axis", 0.21f);
        Host.Axis("1_4th axis", -0.19f);
        Host.Axis("1_5th axis", -0.21f);
        Host.Axis("1_9th axis", 0.1f);
        Host.Frame();

        Assert.Equal(0f, pads.getAnalog(0, ControllerAnalogs.LEFTX));
        Assert.Equal(0.21f, pads.getAnalog(0, ControllerAnalogs.LEFTY));
        Assert.Equal(0f, pads.getAnalog(0, ControllerAnalogs.RIGHTX));
        Assert.Equal(-0.21f, pads.getAnalog(0, ControllerAnalogs.RIGHTY));
        Assert.Equal(0.1f, pads.getAnalog(0, ControllerAnalogs.LEFTTRIGGER));
    }

    [Fact]
    public void PadIsPressedOnlyOnTheFrameTheButtonGoesDown()
    {
        PadController pads = StartPads(Xbox);
        var states = new List<string>();
        // isPressed is true only on the frame a button first reads down. Down, down, up, down give
        // True/True, True/False, False/False and True/True.
        foreach (bool down in new[] { true, true, false, true }) {
            Host.Button("joystick 1 button 7", down);
            Host.Frame();
            states.Add(pads.isDown(0, ControllerButtons.PAUSE) + "/" + pads.isPressed(0, ControllerButtons.PAUSE));
        }

        Assert.Equal(new[] { "True/True", "True/False", "False/False", "True/True" }, states);
    }

    [Fact]
    public void PadLayoutsOfTheXboxAndShieldFamiliesDiffer()
    {
        // On the first layout the 7th axis gives UP, the 4th axis right X and button 7 PAUSE. On
        // the second, the 6th axis gives DOWN, the 3rd axis right X and the 13th the trigger.
        PadController pads = StartPads(Xbox, Shield);
        Host.Axis("1_7th axis", 1f);
        Host.Axis("2_6th axis", 1f);
        Host.Axis("1_4th axis", 0.5f);
        Host.Axis("2_3rd axis", -0.5f);
        Host.Axis("2_13th axis", 0.8f);
        Host.Button("joystick 1 button 7", true);
        Host.Button("joystick 2 button 7", true);
        Host.Frame();

        Assert.True(pads.isDown(0, ControllerButtons.UP));
        Assert.True(pads.isDown(1, ControllerButtons.DOWN));
        Assert.False(pads.isDown(1, ControllerButtons.UP));
        Assert.Equal(0.5f, pads.getAnalog(0, ControllerAnalogs.RIGHTX));
        Assert.Equal(-0.5f, pads.getAnalog(1, ControllerAnalogs.RIGHTX));
        Assert.Equal(0.8f, pads.getAnalog(1, ControllerAnalogs.LEFTTRIGGER));
        Assert.True(pads.isDown(0, ControllerButtons.PAUSE));
        Assert.False(pads.isDown(1, ControllerButtons.PAUSE));

        // On the second layout button 7 is not PAUSE; button 10 is.
        Host.Button("joystick 2 button 10", true);
        Host.Frame();
        Assert.True(pads.isDown(1, ControllerButtons.PAUSE));
    }

    [Fact]
    public void SummedPadAnalogsClampToPlusMinusOneAndAnyPadCountsForButtons()
    {
        // Calls without a pad index combine all pads. Left X of 0.7 + 0.7 clamps to 1, left Y
        // clamps to -1, right X of 0.5 + -0.3 gives 0.2, and a button down on any pad counts.
        PadController pads = StartPads(Xbox, Shield);
        Host.Axis("1_X axis", 0.7f);
        Host.Axis("2_X axis", 0.7f);
        Host.Axis("1_Y axis", -0.7f);
        Host.Axis("2_Y axis", -0.7f);
        Host.Axis("1_4th axis", 0.5f);
        Host.Axis("2_3rd axis", -0.3f);
        Host.Button("joystick 2 button 1", true);
        Host.Frame();

        Assert.Equal(1f, pads.getAnalog(ControllerAnalogs.LEFTX));
        Assert.Equal(-1f, pads.getAnalog(ControllerAnalogs.LEFTY));
        Assert.Equal(0.2f, pads.getAnalog(ControllerAnalogs.RIGHTX), 5);
        Assert.True(pads.isDown(ControllerButtons.BUTB));
        Assert.True(pads.isPressed(ControllerButtons.BUTB));
    }

    [Fact]
    public void PadsPastTheFourSlotsAreLeftOutAndAnUnpluggedPadLetsGo()
    {
        // Five pads are plugged in, but only four are counted.
        PadController pads = StartPads(Xbox, Xbox, Xbox, Xbox, Xbox);
        Host.Button("joystick 1 button 0", true);
        Host.Axis("1_X axis", 0.9f);
        Host.Frame();
        Assert.Equal(4, pads.PadCount());
        Assert.True(pads.isDown(ControllerButtons.BUTA));

        // An empty name unplugs slot 1, and that pad's held button and stick no longer register.
        Host.Pad(1, "");
        Host.Frame();
        Assert.False(pads.isDown(ControllerButtons.BUTA));
        Assert.Equal(0f, pads.getAnalog(ControllerAnalogs.LEFTX));
    }

    [Fact]
    public void KnownPadMatchesByNameAndAnUnknownPadIsCountedButNotRead()
    {
        // The first name is not one of the constants yet counts as known. The generic pad is
        // counted, but its button and axis read nothing.
        PadController pads = StartPads("Afterglow Gamepad for Xbox 360 (Controller)", "Generic USB Joystick");
        Host.Button("joystick 1 button 0", true);
        Host.Button("joystick 2 button 0", true);
        Host.Axis("2_X axis", 0.9f);
        Host.Frame();

        Assert.Equal(2, pads.PadCount());
        Assert.True(pads.KnownPad(0));
        Assert.False(pads.KnownPad(1));
        Assert.True(pads.isDown(0, ControllerButtons.BUTA));
        Assert.False(pads.isDown(1, ControllerButtons.BUTA));
        Assert.Equal(0f, pads.getAnalog(1, ControllerAnalogs.LEFTX));
    }

    [Fact]
    public void CameraShakesAroundItsPlaceAndSettlesBack()
    {
        Start("TSMain");
        Transform camera = Host.Find("MainCamera").transform;
        Vector3 home = camera.localPosition;
        // A shake power of 0.5 moves the camera to a new spot on each frame, within 0.7 of home.
        // After half a second it is back home with shake at 0.
        Get<TSGameController>("GameController").SetCameraShakePower(0.5f);
        Host.Frame();
        Vector3 first = camera.localPosition;
        Host.Frame();

        Assert.NotEqual(home, first);
        Assert.NotEqual(first, camera.localPosition);
        Assert.True(Vector3.Distance(home, camera.localPosition) <= 0.7f);
        Host.Run(0.5f);
        Assert.Equal(home, camera.localPosition);
        Assert.Equal(0f, Get<TSCameraShake>("MainCamera").shake);
    }

    [Fact]
    public void MotherShipFollowsItsTargetInZOnly()
    {
        Start("TSMain");
        Transform red = Host.Find("RedShip").transform;
        Transform mother = Host.Find("MotherShip").transform;
        // The mother ship keeps x at 0 and y at -5 and moves only in z. With the red ship's z at
        // 6, one 0.5 s frame gives 14 + Lerp(14, -6, 0.5) = 14 + 4 = 18.
        red.position = new Vector3(-8, 0, 6);
        Host.Frame(0.5f);

        Assert.Equal(0f, mother.position.x);
        Assert.Equal(-5f, mother.position.y);
        Assert.Equal(14 + Mathf.Lerp(14, -red.position.z, 0.5f), mother.position.z, 4);
    }

    [Fact]
    public void PedestalRotatesAndFloatsAroundItsStartHeight()
    {
        Start("TSHangar");
        Host.Run(1.5f);
        Transform pedestal = Host.Find("Pedestal").transform;

        // After 1.5 s the y angle is 20 degrees per second of Time.time, which is 30, and the
        // height is 1 + sin(1.5), about 1.997.
        Assert.Equal(20 * Time.time, pedestal.rotation.eulerAngles.y, 2);
        Assert.Equal(1 + Mathf.Sin(Time.time), pedestal.position.y, 4);
        Assert.Equal(0f, pedestal.position.x);
    }

    [Fact]
    public void TitleShowsTheFirstSpriteThenTheNextAfterItsTime()
    {
        // The first sprite is still showing at 0.3 s and has changed by 0.6 s.
        Start("TSMenu");
        Image title = Get<Image>("Title");
        Assert.Equal("title0", title.sprite.name);
        Host.Run(0.3f);
        Assert.Equal("title0", title.sprite.name);
        Host.Run(0.3f);
        Assert.Equal("title1", title.sprite.name);
    }

    [Fact]
    public void TitleWrapsAfterTheLastSpriteAndResetTimeStartsOver()
    {
        Start("TSMenu");
        Image title = Get<Image>("Title");
        var shown = new List<string> { title.sprite.name };
        // A hundred frames step through title0, title1 and title2 and then wrap back to title0.
        for (int i = 0; i < 100; i++) {
            Host.Frame();
            if (title.sprite.name != shown[shown.Count - 1])
                shown.Add(title.sprite.name);
        }
        Assert.Equal(new[] { "title0", "title1", "title2", "title0" }, shown);

        Host.Run(0.2f);
        // ResetTime shows title0 at once and restarts the timer. title0 still shows at 0.45 s and
        // has changed by 0.55 s.
        Get<ImageSwap>("Title").ResetTime();
        Assert.Equal("title0", title.sprite.name);
        Host.Run(0.45f);
        Assert.Equal("title0", title.sprite.name);
        Host.Run(0.1f);
        Assert.Equal("title1", title.sprite.name);
    }

    /// <summary>
    /// Compares each channel to four decimals, since float conversions do not always round-trip
    /// exactly.
    /// </summary>
    static void AssertColor(Color expected, Color actual)
    {
        Assert.Equal(expected.r, actual.r, 4);
        Assert.Equal(expected.g, actual.g, 4);
        Assert.Equal(expected.b, actual.b, 4);
        Assert.Equal(expected.a, actual.a, 4);
    }

    [Fact]
    public void HSBColorConvertsRedBothWays()
    {
        // Pure red has hue 0 and saturation and brightness 1. ToString prints the components as H,
        // S and B.
        HSBColor red = HSBColor.FromColor(new Color(1, 0, 0));
        Assert.Equal("H:0 S:1 B:1", red.ToString());
        AssertColor(new Color(1, 0, 0), red.ToColor());
        Assert.Equal("H:0.5 S:0.25 B:0.75", new HSBColor(0.5f, 0.25f, 0.75f).ToString());
    }

    [Fact]
    public void HSBColorRoundTripsThroughEverySector()
    {
        // Red 1 with blue 0.5 gives a hue of 330/360. The list covers each hue sector, plus one
        // colour with alpha 0.3, and each colour must survive FromColor and then ToColor.
        HSBColor pink = HSBColor.FromColor(new Color(1, 0, 0.5f));
        Assert.Equal(330f / 360f, pink.h, 4);
        Color[] colors = {
            new Color(1, 0.5f, 0.2f), new Color(0.6f, 1, 0.2f), new Color(0.2f, 1, 0.6f),
            new Color(0.2f, 0.6f, 0.8f, 0.3f), new Color(0.6f, 0.2f, 1), new Color(1, 0, 0.5f)
        };
        foreach (Color c in colors)
            AssertColor(c, HSBColor.FromColor(c).ToColor());
    }

    [Fact]
    public void HSBColorBlackAndGreyEndsTakeTheOtherSidesHue()
    {
        // Black gives hue and saturation 0 and keeps its alpha. Grey gives saturation 0 with
        // brightness 0.5.
        HSBColor black = HSBColor.FromColor(new Color(0, 0, 0, 0.5f));
        HSBColor grey = HSBColor.FromColor(new Color(0.5f, 0.5f, 0.5f));
        Assert.Equal(new HSBColor(0, 0, 0, 0.5f), black);
        Assert.Equal(new HSBColor(0, 0, 0.5f), grey);
        AssertColor(new Color(0.5f, 0.5f, 0.5f), grey.ToColor());

        HSBColor green = new HSBColor(0.3f, 0.8f, 1);
        // A black end (brightness 0) takes the other end's hue and saturation and blends only
        // brightness. Halfway to green gives (0.3, 0.8, 0.5) in either direction.
        HSBColor fromBlack = HSBColor.Lerp(new HSBColor(0.7f, 0.4f, 0), green, 0.5f);
        HSBColor toBlack = HSBColor.Lerp(green, new HSBColor(0.7f, 0.4f, 0), 0.5f);
        // A grey end (saturation 0) takes the other end's hue, but saturation still blends: 0 and
        // 0.8 give 0.4.
        HSBColor fromGrey = HSBColor.Lerp(new HSBColor(0.7f, 0, 0.5f), green, 0.5f);
        Assert.Equal(new HSBColor(0.3f, 0.8f, 0.5f), fromBlack);
        Assert.Equal(new HSBColor(0.3f, 0.8f, 0.5f), toBlack);
        Assert.Equal(0.3f, fromGrey.h);
        Assert.Equal(0.4f, fromGrey.s, 5);
        Assert.Equal(0.3f, HSBColor.Lerp(green, grey, 0.5f).h);
    }

    [Fact]
    public void HSBColorLerpGoesTheShortWayRound()
    {
        HSBColor a = new HSBColor(0.9f, 1, 1, 0);
        HSBColor b = new HSBColor(0.1f, 0.5f, 0.5f, 1);

        // Hue from 0.9 to 0.1 goes forward through 1. The gap is 0.2, three quarters of it is
        // 0.15, and 0.9 + 0.15 wraps to 0.05. Going back from 0.1 gives 0.95. Saturation from 1 to
        // 0.5 at 0.75 gives 0.625. A t of 2 gives b's hue, 0.1.
        HSBColor forward = HSBColor.Lerp(a, b, 0.75f);
        Assert.Equal(0.05f, forward.h, 4);
        Assert.Equal(0.625f, forward.s, 5);
        Assert.Equal(0.625f, forward.b, 5);
        Assert.Equal(0.75f, forward.a, 5);
        Assert.Equal(0.95f, HSBColor.Lerp(b, a, 0.75f).h, 4);
        Assert.Equal(0.1f, HSBColor.Lerp(a, b, 2).h, 4);
    }

    [Fact]
    public void BulletBankAndBulletObjectSpawnAndMove()
    {
        // Each CreateBullet call appends an entry with the default name, a 10 s lifetime and
        // destroy-when-out-of-screen set.
        BulletBank bank = ScriptableObject.CreateInstance<BulletBank>();
        bank.CreateBullet();
        bank.CreateBullet();
        Assert.Equal(2, bank.bullets.Count);
        Assert.All(bank.bullets, e => {
            Assert.Equal("new bullet", e.name);
            Assert.Equal(10f, e.TimeToLiveInSeconds);
            Assert.True(e.DestroyWhenOutOfScreen);
        });

        GameObject source = new GameObject("BulletSource");
        BulletObject bullet = new BulletObject(new Manager(), source) { Label = "shot" };
        var spawned = new List<string>();
        // OnBulletSpawned fires during InitBullet with the bullet and its Label. Setting X and Y
        // then updates position.
        bullet.OnBulletSpawned += (b, label) => spawned.Add(b.Parent.name + ":" + label);
        bullet.InitBullet();
        bullet.X = 1.5f;
        bullet.Y = -2f;

        Assert.Equal(new[] { "BulletSource:shot" }, spawned);
        Assert.Equal(new Vector2(1.5f, -2f), bullet.position);
    }

    [Fact]
    public void BulletSpawnsWithoutSubscriberAndTopBulletStartsAtOrigin()
    {
        // With a null parent and no subscriber, InitBullet completes without throwing.
        BulletObject lonely = new BulletObject(new Manager(), null) { Label = "none" };
        lonely.InitBullet();

        BulletSourceScript source = new GameObject("Source").AddComponent<BulletSourceScript>();
        // A TopBullet starts at the origin with the source script as its Parent, and setting Y
        // writes through to position.y.
        TopBullet top = new TopBullet(new Manager(), source);
        top.InitBullet();
        Assert.Equal(Vector2.zero, top.position);
        Assert.Same(source, top.Parent);
        top.Y = 3;
        Assert.Equal(3f, top.position.y);
    }
}
