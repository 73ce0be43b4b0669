using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FighterTests
{
    private static readonly PlayerInput Idle = new PlayerInput();

    [Fact]
    public void ScriptInputWalksAndRunsTheFighter()
    {
        string output = HostRun.Run(MatchTests.StartMatch
            + "wait 1.8\nscreen\naxis 0 Move_Horizontally 1\nwait 0.5\naxis 0 Move_Horizontally 0\nwait 1\nscreen\n"
            + "hold 0 Charge\nwait 0.5\nrelease 0 Charge\nwait 0.1\nscreen\nwait 1\nscreen\n");
        float[] x = output.Split("--- screen").Skip(1).Select(screen => X(screen, 1)).ToArray();
        Assert.True(x[1] - x[0] > 0.5f);
        Assert.True(Mathf.Abs(x[3] - x[2]) > 0.5f);
    }

    [Fact]
    public void FighterPushedOutOfTheRingIsOut()
    {
        string output = HostRun.Run(MatchTests.StartMatch
            + "wait 1.8\naxis 0 Move_Horizontally 1\naxis 0 Move_Vertically -1\nwait 4\nscreen\n");
        Assert.Matches(@"fighter Player2 \(.*\) out", output.Split("--- screen")[1]);
    }

    [Fact]
    public void ReleasedChargeRunsAndCancelledOneDoesNot()
    {
        var fighters = Start();
        foreach (var fighter in fighters)
        {
            fighter.EnqueueInputs(new PlayerInput { Charge = true, Direction = Vector2.right });
        }

        Engine.RunSeconds(0.5f);
        fighters[0].EnqueueInputs(new[] { new PlayerInput { Charge = true, CancelCharge = true }, Idle });
        fighters[1].EnqueueInputs(Idle);
        Engine.RunSeconds(0.1f);
        Assert.Equal(Vector2.zero, Velocity(fighters[0]));
        Assert.True(Velocity(fighters[1]).x > 5);
    }

    [Fact]
    public void DodgingFighterIsNotPushed()
    {
        var fighters = Start();
        RunAt(fighters, "Dodge");
        Assert.True(fighters[1].transform.position.x < -0.99f);
    }

    [Fact]
    public void RunnerHittingACountermoveIsThrownBack()
    {
        var fighters = Start();
        RunAt(fighters, "Countermove");
        Assert.True(Velocity(fighters[0]).x < 0);
        Assert.True(fighters[1].transform.position.x < -0.9f);
    }

    [Fact]
    public void SkinAndFloorChangeTheForces()
    {
        var fighters = Start(infos =>
        {
            infos[0].CharacterSkin = Assets.SkinDatabase.CharacterSkins[1];
            infos[1].CharacterSkin = Assets.SkinDatabase.CharacterSkins[2];
        });
        Assert.Equal(2, fighters[0].GetComponent<Rigidbody2D>().mass);
        Assert.Equal(0.7f, fighters[0].GetComponent<CircleCollider2D>().radius);
        float walked = Walk(fighters[0]);
        Assert.True(Walk(fighters[1]) > walked * 2);

        var floor = Object.FindObjectOfType<FloorMaterial>();
        floor.MovementForceMultiplier = 0.5f;
        Assert.True(Walk(fighters[0]) < walked * 0.75f);
        floor.DragAddend = 1;
        Engine.RunFrame();
        Assert.Equal(3, fighters[0].GetComponent<Rigidbody2D>().drag);
    }

    [Fact]
    public void InputsAreDroppedWhileInputIsDisabledOrTheFighterIsOut()
    {
        var fighters = Start();
        CircleOfSumo.IsGameInputDisabled = true;
        Assert.Equal(0, Walk(fighters[0]));
        CircleOfSumo.IsGameInputDisabled = false;
        LocalMatch.RingOut(fighters[0]);
        Assert.False(fighters[0].IsAlive);
        Assert.Equal(0, Walk(fighters[0]));
    }

    /// <summary>A two-player match with the fighters placed one behind the other on a clear line.</summary>
    private static PlayerController[] Start(System.Action<PlayerInfo[]> setup = null)
    {
        var fighters = LocalMatch.Start(2, setup);
        fighters[0].GetComponent<Rigidbody2D>().position = new Vector2(-3, -1.5f);
        fighters[1].GetComponent<Rigidbody2D>().position = new Vector2(-1, -1.5f);
        Engine.RunFrame();
        return fighters;
    }

    /// <summary>The first fighter runs at the second, which starts the move just before the hit.</summary>
    private static void RunAt(PlayerController[] fighters, string move)
    {
        fighters[0].EnqueueInputs(new PlayerInput { Charge = true, Direction = Vector2.right });
        Engine.RunSeconds(0.5f);
        fighters[1].EnqueueInputs(new[] { new PlayerInput { Dodge = move == "Dodge", Countermove = move == "Countermove" }, Idle });
        fighters[0].EnqueueInputs(Idle);
        Engine.RunSeconds(0.3f);
    }

    private static float Walk(PlayerController fighter)
    {
        float start = fighter.transform.position.x;
        fighter.EnqueueInputs(new PlayerInput { Direction = Vector2.right });
        Engine.RunSeconds(0.5f);
        fighter.EnqueueInputs(Idle);
        Engine.RunSeconds(1);
        return fighter.transform.position.x - start;
    }

    private static Vector2 Velocity(PlayerController fighter)
    {
        return fighter.GetComponent<Rigidbody2D>().velocity;
    }

    /// <summary>The x position printed for fighter N on a screen.</summary>
    internal static float X(string screen, int number)
    {
        string line = screen.Split('\n').First(l => l.StartsWith("fighter Player" + number));
        return float.Parse(line.Split('(', ',')[1], System.Globalization.CultureInfo.InvariantCulture);
    }
}
