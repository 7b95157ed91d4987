/*
 * Drives the dns and dns-old scenes through typed commands and checks the numbers they spawn,
 * finding them among all engine objects. Numbers keeps only objects that are active in the
 * hierarchy and carry a number component, so the tests see live numbers and not switched-off pool
 * copies. Spawned, Scales and the frame loops step one Session.FrameTime at a time to watch a
 * value change over a number's life. SetOnEveryNumber writes public fields by reflection before
 * any spawn, so a setting reaches every copy a spawner may hand out. Each test begins with a scene
 * command, which resets the engine and builds the scene afresh.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test for each feature of the damage-number kits, then the rules they rest on, through the example's dns scenes.
public class DnsTests : SceneTest
{
    /// <summary>
    /// Color.ToString's form for opaque red. It is passed after the bar in spawn stats and matched
    /// against the screen text. Colours are compared through ToString throughout, so differences
    /// below three decimals don't fail a test.
    /// </summary>
    const string Red = "RGBA(1.000, 0.000, 0.000, 1.000)";

    /// <summary>
    /// Only objects active in the hierarchy count, so numbers switched off in a pool are left out.
    /// type is matched against the number component's class name, for example
    /// "DNS_Prefab_EXAMPLE_OLD".
    /// </summary>
    List<GameObject> Numbers(string type = null) => Engine.Objects.Where(o => o.activeInHierarchy && DnsScene.Number(o) != null
        && (type == null || DnsScene.Number(o).GetType().Name == type)).ToList();

    // The particle systems of that name on live numbers or left behind, not those of numbers waiting in a pool.
    List<GameObject> Particles(string name) => Engine.Objects.Where(o => o.name.StartsWith(name + "(Clone)")
        && (o.transform.parent == null || o.transform.parent.gameObject.activeInHierarchy)).ToList();

    static string Text(GameObject number) => DnsScene.TextOf(DnsScene.Number(number)).text;

    // The texts of the numbers that appear over the next seconds, in order.
    List<string> Spawned(float seconds)
    {
        // Numbers already live before the first frame go into seen, so only ones that appear later
        // are recorded. seen.Add returns true just for a number not met before, which is what
        // makes it the filter below.
        var seen = new HashSet<GameObject>(Numbers());
        var texts = new List<string>();
        // Runs while i is below seconds / FrameTime, so 5.5 s gives about 165 single frames, each
        // followed by a scan for new numbers.
        for (int i = 0; i < seconds / Session.FrameTime; i++)
        {
            S.Frames(1);
            // Texts are kept in the order the numbers first show up. Numbers that appear in the
            // same frame follow Engine.Objects order.
            foreach (GameObject n in Numbers().Where(seen.Add)) texts.Add(Text(n));
        }
        return texts;
    }

    [Fact]
    public void SpawnedNumberShowsItsTextInItsColourRisesAndVanishes()
    {
        S.Run("scene dns");
        S.Run("prefab 5");

        string screen = S.Run("spawn 42|" + Red);

        // Prefab index 5 is named DNS_Prefab_6 on screen. The screen line carries the name, the
        // quoted text and the colour as Color.ToString gives it.
        Assert.Contains("number DNS_Prefab_6 \"42\" " + Red, screen);
        GameObject number = Numbers().Single();
        Assert.Equal(30, number.transform.eulerAngles.z, 2);
        S.Run("wait 0.5");
        // Rising at about one unit a second from y 0, half a second puts the number near 0.5. By
        // 1.1 s in all it must be gone.
        Assert.InRange(number.transform.position.y, 0.4f, 0.6f);
        S.Run("wait 0.6");
        Assert.Empty(Numbers());
    }

    [Fact]
    public void ContactPointPlacesTheNumberAndFollowReturnsItToTheSpawner()
    {
        S.Run("scene dns");

        S.Run("contact 1 2 3");
        S.Run("spawn 1|" + Red);
        // After the spawn command the number has already risen two frames, so 2 × FrameTime (about
        // 0.067) is taken off y before comparing with the contact point set above.
        Assert.Equal(new Vector3(1, 2, 3), Numbers().Single().transform.position - new Vector3(0, 2 * Session.FrameTime, 0));

        S.Run("follow");
        S.Run("spawn 2|" + Red);
        // With follow, the spawner's own position is used again, so y is just the same two frames
        // of rise, checked to three decimals.
        Assert.Equal(2 * Session.FrameTime, Numbers().Single(n => Text(n) == "2").transform.position.y, 3);
    }

    [Fact]
    public void PooledSpawnerReusesItsNumbersInTurn()
    {
        S.Run("scene dns");
        // Counted before any pooled spawn, so this includes every number the scene built up front.
        int made = Engine.Objects.Count(o => DnsScene.Number(o) != null);

        S.Run("pooled 1|" + Red);
        GameObject first = Numbers().Single();
        S.Run("pooled 2|" + Red);
        S.Run("pooled 3|" + Red);
        S.Run("pooled 4|" + Red);

        // 24 numbers exist once the scene is up, counted as six plus three for each of six.
        Assert.Equal(6 + 6 * 3, made);
        // Four pooled spawns create no new number. The fourth reuses the first copy, so its text
        // becomes 4 and it is still switched on.
        Assert.Equal(made, Engine.Objects.Count(o => DnsScene.Number(o) != null));
        Assert.Equal("4", Text(first));
        Assert.True(first.activeSelf);
        // After 1.2 s every pooled number is switched off again, but none has been destroyed, so
        // the count stays the same.
        S.Run("wait 1.2");
        Assert.Empty(Numbers());
        Assert.Equal(made, Engine.Objects.Count(o => DnsScene.Number(o) != null));
    }

    [Fact]
    public void NumberParticleIsSwappedLeftBehindAndRemovedWhenDone()
    {
        S.Run("scene dns");

        S.Run("spawn 5|" + Red);
        GameObject spark = Particles("DNS_ParticleSystem_Spark").Single();
        // A number's particle starts as an inactive clone under it. It is still counted, because
        // its parent number is live.
        Assert.False(spark.activeSelf);

        S.Run("particle DNS_ParticleSystem_Fire_EXAMPLE");
        GameObject fire = Particles("DNS_ParticleSystem_Fire_EXAMPLE").Single();
        Assert.Contains("particle DNS_ParticleSystem_Fire_EXAMPLE(Clone) playing on DNS_Prefab_1(Clone)", S.Run("show"));
        // The particle command swaps the Spark clone out for the Fire one, leaving no Spark
        // behind.
        Assert.Empty(Particles("DNS_ParticleSystem_Spark"));

        S.Run("wait 1");
        // One second on, the number is gone but its fire has been detached, with a null parent,
        // and keeps playing. It is removed about three seconds later.
        Assert.Null(fire.transform.parent);
        Assert.True(fire.GetComponent<ParticleSystem>().isPlaying);
        S.Run("wait 3");
        Assert.Empty(Particles("DNS_ParticleSystem_Fire_EXAMPLE"));
    }

    [Fact]
    public void TestSceneSpawnsOnFireAndEveryFrameOfFire2()
    {
        S.Run("scene dns");

        S.Run("fire");
        Assert.InRange(int.Parse(Text(Numbers().Single())), 0, 999);
        Assert.Equal(Color.black.ToString(), DnsScene.TextOf(DnsScene.Number(Numbers().Single())).color.ToString());

        S.Run("fire2 4");
        // fire2 4 adds four numbers to the one from fire, making 5 live at once.
        Assert.Equal(5, Numbers().Count);
    }

    [Fact]
    public void ProjectileHittingThePlayerMakesANumberAtTheContactPoint()
    {
        S.Run("scene dns");

        S.Run("throw player");

        GameObject number = Numbers().Single();
        Assert.Equal("0", Text(number));
        // The number appears where the projectile met the player, at x about -2.2 (checked to one
        // decimal), and the projectile object is destroyed.
        Assert.Equal(-2.2f, number.transform.position.x, 1);
        Assert.DoesNotContain(Engine.Objects, o => o.name == "Projectile");
    }

    [Fact]
    public void OlderKitSpawnsItsPrefabsWithTheirParticles()
    {
        S.Run("scene dns-old");

        S.Run("fire");
        Assert.Equal("DNS_Prefab_EXAMPLE_OLD", DnsScene.Number(Numbers().Single()).GetType().Name);
        for (int i = 1; i < 7; i++)
        {
            S.Run("prefab " + i);
            S.Run("spawn " + i + "|" + Red);
        }
        // Spawning with prefabs 1 to 6 after the fire prefab gives seven live numbers of seven
        // different classes, each carrying its own particle child.
        Assert.Equal(7, Numbers().Select(n => DnsScene.Number(n).GetType()).Distinct().Count());
        Assert.Equal(7, Engine.Objects.Count(o => o.name.StartsWith("DNS_ParticleSystem") && o.transform.parent != null && DnsScene.Number(o.transform.parent.gameObject) != null));

        S.Run("wait 1.1");
        Assert.Empty(Numbers());
        // Once the numbers are gone, their particles remain on screen as "left behind"; three
        // seconds later the Spark clones are gone too.
        Assert.Contains("left behind", S.Run("show"));
        S.Run("wait 3");
        Assert.DoesNotContain(Engine.Objects, o => o.name.StartsWith("DNS_ParticleSystem_Spark(Clone)"));
    }

    [Fact]
    public void ProjectileHittingTheWallBurnsItWithBurnedThenThreeTens()
    {
        S.Run("scene dns-old");

        S.Run("throw wall");
        Assert.Equal("100", Text(Numbers().Single()));
        List<string> texts = Spawned(5.5f);

        // The hit shows "100" at once. Over the next 5.5 s the burn adds "BURNED!" followed by
        // three "10"s, in that order, and the fire particle stays.
        Assert.Equal(new[] { "BURNED!", "10", "10", "10" }, texts);
        Assert.DoesNotContain(Engine.Objects, o => o.name == "Projectile");
        Assert.NotEmpty(Particles("DNS_ParticleSystem_Fire_EXAMPLE"));
    }

    // The scales of the one number spawned with prefab n, a frame at a time over its life.
    List<float> Scales(int prefab, string stats = "1|" + Red)
    {
        S.Run("prefab " + prefab);
        S.Run("spawn " + stats);
        GameObject number = Numbers().Single();
        // The scale at spawn is recorded before any frame, then once per frame for 25 frames, 26
        // values in all.
        var scales = new List<float> { number.transform.localScale.x };
        for (int i = 0; i < 25; i++)
        {
            S.Frames(1);
            scales.Add(number.transform.localScale.x);
        }
        return scales;
    }

    [Fact]
    public void TextAndColourAreParsedFromTheStats()
    {
        S.Run("scene dns");
        S.Run("prefab 5");

        S.Run("spawn 12345|RGBA(0.250, 0.500, 0.750, 1.000)");
        // Stats are text, a bar, then a colour. Both the "RGBA(...)" form and a bare "(r,g,b,a)"
        // tuple are accepted, and the text is kept as typed, "+" included.
        S.Run("spawn +15|(1.0,1.0,1.0,1.0)");

        Text[] texts = Numbers().Select(n => DnsScene.TextOf(DnsScene.Number(n))).ToArray();
        Assert.Equal(new[] { "12345", "+15" }, texts.Select(t => t.text));
        Assert.Equal(new Color(0.25f, 0.5f, 0.75f, 1).ToString(), texts[0].color.ToString());
        Assert.Equal(Color.white.ToString(), texts[1].color.ToString());
    }

    // Sets options on every number of the scene, prefabs and pooled copies, as their inspectors would hold them.
    static void SetOnEveryNumber(params (string field, object value)[] options)
    {
        // GetField needs a public instance field of exactly that name on the number's class, or
        // SetValue is called on null and throws. The value's type must match the field, hence 2f
        // and not 2 for number_Speed. The list is taken first so all copies are set from one pass.
        foreach (Component number in Engine.Objects.Select(DnsScene.Number).Where(n => n != null).ToList())
            foreach (var (field, value) in options) number.GetType().GetField(field).SetValue(number, value);
    }

    // Spawns one number with each prefab of the scene on screen.
    void SpawnWithEveryPrefab(string stats)
    {
        // The old kit's scene offers prefabs 0 to 6 and the newer one 0 to 5, so each gets one
        // number per prefab.
        for (int i = 0; i < (S.Dns.Old ? 7 : 6); i++)
        {
            S.Run("prefab " + i);
            S.Run("spawn " + stats);
        }
    }

    [Fact]
    public void ColourIsReadTheSameUnderACommaLocale()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        // With a comma decimal and a dot group separator, parsing "0.250" under the current
        // culture would give 250. The colour must still read as 0.25. The finally restores the
        // culture even when an assertion fails.
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        try
        {
            foreach (string scene in new[] { "dns", "dns-old" })
            {
                S.Run("scene " + scene);
                // Random colour and fading are switched off so the colour given in the stats is
                // what each number shows.
                SetOnEveryNumber(("color_Random", false), ("color_Fader", false));

                SpawnWithEveryPrefab("1|RGBA(0.250, 0.500, 0.750, 1.000)");

                Assert.Equal(S.Dns.Old ? 7 : 6, Numbers().Count);
                Assert.All(Numbers(), n => Assert.Equal(new Color(0.25f, 0.5f, 0.75f, 1).ToString(), DnsScene.TextOf(DnsScene.Number(n)).color.ToString()));
            }
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void FountainLaunchesAlongTheSignOfItsZVelocity()
    {
        foreach (string scene in new[] { "dns", "dns-old" })
        {
            S.Run("scene " + scene);
            SetOnEveryNumber(("random_Velocity", false), ("fountain_Effect", true), ("launch_Velocity", new Vector3(0, 0, -1)), ("number_Speed", 2f));

            SpawnWithEveryPrefab("1|" + Red);

            Assert.Equal(S.Dns.Old ? 7 : 6, Numbers().Count);
            // Velocity z must keep the sign of launch_Velocity.z after number_Speed is applied,
            // landing between -2 and -1.
            Assert.All(Numbers(), n => Assert.InRange(n.GetComponent<Rigidbody>().velocity.z, -2, -1));
        }
    }

    [Fact]
    public void GrowingNumberOvershootsThenSettles()
    {
        S.Run("scene dns");

        List<float> scales = Scales(1);

        // The number starts below half size, peaks above 1.8 and is back under 1.5 by the 25th
        // frame.
        Assert.True(scales[0] < 0.5f);
        Assert.True(scales.Max() > 1.8f);
        Assert.True(scales.Last() < 1.5f);
    }

    [Fact]
    public void ReusedPooledNumberOvershootsAgain()
    {
        S.Run("scene dns");
        // Growth with overshoot is set on every copy, and the other size options are turned off,
        // so only the grow settings shape the scale.
        SetOnEveryNumber(("grow", true), ("overgrow", true), ("grow_Speed", 5f), ("spring", false), ("is_Dynamic", false), ("random_Number_Size", false), ("number_Size", 1f));

        for (int i = 0; i < 6; i++)
        {
            S.Run("prefab " + i);
            for (int k = 1; k <= 3; k++) S.Run("pooled " + k + "|" + Red);
            // Three pooled spawns, then 1.2 s for all of them to switch off. The fourth spawn
            // reuses a copy that has already grown once, and it must overshoot past 1.8 again.
            S.Run("wait 1.2");
            S.Run("pooled 4|" + Red);
            GameObject reused = Numbers().Single();
            float max = 0;
            for (int f = 0; f < 25; f++)
            {
                S.Frames(1);
                max = Math.Max(max, reused.transform.localScale.x);
            }
            Assert.True(max > 1.8f, DnsScene.Number(reused).GetType().Name + " grew to " + max);
        }
    }

    [Fact]
    public void SpringingNumberSwingsBetweenItsSizesAndFades()
    {
        S.Run("scene dns");

        List<float> scales = Scales(2);

        int top = scales.IndexOf(scales.Max());
        Assert.True(scales[top] > 1.3f);
        // After its peak above 1.3, the scale must fall at least 0.3 below it. By the last frame
        // the text colour has moved away from white.
        Assert.True(scales.Skip(top).Min() < scales[top] - 0.3f);
        Assert.NotEqual(Color.white.ToString(), DnsScene.TextOf(DnsScene.Number(Numbers().Single())).color.ToString());
    }

    [Fact]
    public void DynamicNumberIsSizedByItsLengthAndRotates()
    {
        S.Run("scene dns");

        List<float> scales = Scales(3, "12345|" + Red);

        // A five-character text makes the number start at scale 1.5.
        Assert.Equal(1.5f, scales[0], 3);
        GameObject number = Numbers().Single();
        float y = number.transform.eulerAngles.y;
        S.Run("wait 0.2");
        // Adding 360 and taking the remainder keeps the change in y rotation positive across the
        // 0/360 wrap. 15 to 21 degrees in 0.2 s is about 75 to 105 degrees a second.
        Assert.InRange((number.transform.eulerAngles.y - y + 360) % 360, 15, 21);
    }

    [Fact]
    public void GravityPullsTheNumberDownAndFacingNumbersLookAtTheCamera()
    {
        S.Run("scene dns");
        S.Run("prefab 4");
        S.Run("spawn 1|" + Red);
        S.Run("wait 0.5");
        Assert.True(Numbers().Single().GetComponent<Rigidbody>().velocity.y < 0);

        S.Run("prefab 0");
        S.Run("spawn 2|" + Red);
        GameObject facing = Numbers().Single(n => Text(n) == "2");
        Vector3 toCamera = (Camera.main.transform.position - facing.transform.position).normalized;
        // The number's forward axis must point at the camera to within 0.01 of the unit direction.
        Assert.True(Vector3.Distance(facing.transform.rotation * new Vector3(0, 0, 1), toCamera) < 0.01f);
    }
}
