/*
 * Builds the "rhythm" scene and checks the song chart's point times, background-music switching by
 * index, and the Alpha1 flow. StepUntil advances frames to time the song start, marker spawn and
 * marker removal.
 */
using System.Linq;
using GmaeMain;
using UnityEngine;
using Xunit;

public class RhythmTests : SceneTest
{
    public RhythmTests() : base("rhythm")
    {
    }

    private static GameMainManager game => GameMainManager.instance;
    private static AudioSource music => game.GetComponent<AudioSource>();

    /// <summary>
    /// Markers are counted from every RhythmController that the engine can find.
    /// </summary>
    private static RhythmController[] Markers() => Object.FindObjectsOfType(typeof(RhythmController)).Cast<RhythmController>().ToArray();

    [Fact]
    public void ChartLoadsInSeconds()
    {
        // Times are compared within 0.0001 because they are floats.
        Assert.Equal(new[] { 3.5f, 4f, 5f, 6.5f, 8f }, game.rhythmDatas_Song01.Select(r => r.PointTime), (a, b) => System.Math.Abs(a - b) < 0.0001f);
    }

    [Fact]
    public void BackgroundMusicSwitches()
    {
        Assert.Equal("MenuBgm", music.clip.name);
        Assert.True(music.isPlaying);
        game.SwitchBgmAndPlay(0);
        Assert.Equal("Song01", music.clip.name);
        game.SwitchBgmAndPlay(1);
        // Indexes 1 and -2 leave Song01 playing. Only -1 returns to the menu music.
        game.SwitchBgmAndPlay(-2);
        Assert.Equal("Song01", music.clip.name);
        Assert.True(music.isPlaying);
        game.SwitchBgmAndPlay(-1);
        Assert.Equal("MenuBgm", music.clip.name);
    }

    [Fact]
    public void Alpha1PlaysTheSongAndMarkersRunToTheChart()
    {
        float pressed = Time.time;
        Run("press Alpha1");
        float songStart = StepUntil(() => music.clip.name == "Song01");
        // The song starts about 3 seconds after the press.
        Assert.Equal(3f, songStart - pressed, 1);
        Assert.Empty(Markers());

        float spawned = StepUntil(() => Markers().Length == 1);
        // A marker spawns defaultRhythmTime before the first chart point at 3.5.
        Assert.Equal(3.5f - game.defaultRhythmTime, spawned - songStart, 1);
        var marker = Markers()[0];
        Assert.Equal(10f, marker.transform.position.x);
        Assert.Equal(game.rhythmMoveDistance / game.defaultRhythmTime, marker.moveSpeed);
        // A second press during the song does not restart it, so only one "[music] Song01" line
        // appears. The marker moves left at a constant speed.
        Run("press Alpha1", "wait 1");
        Assert.Equal(10f - marker.moveSpeed * (Time.time - marker.createTime), marker.transform.position.x, 3);
        Assert.Single(Output.Split('\n'), line => line == "[music] Song01");

        float returned = StepUntil(() => !marker.gameObject.activeSelf);
        // The marker is deactivated lifeTime seconds after it spawns.
        Assert.Equal(marker.lifeTime, returned - spawned, 1);
    }
}
