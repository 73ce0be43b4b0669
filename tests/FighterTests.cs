/*
 * Checks fighter movement and the combat moves. Some tests script the host and measure the
 * distance between the first two printed fighters. Others start a local match in-process, place
 * two fighters two units apart on a horizontal line, and queue PlayerInput values with
 * EnqueueInputs. They then advance the engine for fixed times and read rigidbody velocities and
 * positions. RunAt and Walk share one pattern: an action input, a wait, then Idle to end it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FighterTests
{
    /// <summary>
    /// Queued after an action input to end it, for example to release a held charge.
    /// </summary>
    private static readonly PlayerInput Idle = new PlayerInput();

    /// <summary>The garden's index in the arena database.</summary>
    private const int Garden = 3;

    [Fact]
    public void ScriptInputWalksAndRunsTheFighter()
    {
        // The first screen comes after 1.8 s, once the countdown has passed. Walking right for 0.5
        // s must shrink the gap by more than 0.5. Then a 0.5 s charge is released, and the screens
        // 0.1 s and 1.1 s after the release must differ by more than 0.5 as the runner moves.
        string output = HostRun.Run(HostRun.StartMatch
            + "wait 1.8\nscreen\naxis 0 Move_Horizontally 1\nwait 0.5\naxis 0 Move_Horizontally 0\nwait 1\nscreen\n"
            + "hold 0 Charge\nwait 0.5\nrelease 0 Charge\nwait 0.1\nscreen\nwait 1\nscreen\n");
        float[] distance = output.Split("--- screen").Skip(1).Select(Distance).ToArray();
        Assert.True(distance[0] - distance[1] > 0.5f);
        Assert.True(Mathf.Abs(distance[3] - distance[2]) > 0.5f);
    }

    [Fact]
    public void FighterPushedOutOfTheRingIsOut()
    {
        // Player 1 pushes diagonally for 3 s, which drives Player2 off the ring.
        string output = HostRun.Run(HostRun.StartMatch
            + "wait 1.8\naxis 0 Move_Horizontally 1\naxis 0 Move_Vertically -1\nwait 3\nscreen\n");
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
        // Fighter 0 cancels while still holding charge; fighter 1 just lets go. After 0.1 s only
        // the released charge has become a run faster than 5.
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
        // Fighter 1 started at x = -1, so staying below -0.99 means the runner's hit barely moved
        // it.
        Assert.True(fighters[1].transform.position.x < -0.99f);
    }

    [Fact]
    public void RunnerHittingACountermoveIsThrownBack()
    {
        var fighters = Start();
        RunAt(fighters, "Countermove");
        // The runner bounces back with negative x velocity while the countering fighter stays near
        // its start.
        Assert.True(Velocity(fighters[0]).x < 0);
        Assert.True(fighters[1].transform.position.x < -0.9f);
    }

    [Fact]
    public void SkinAndFloorChangeTheForces()
    {
        System.Action<PlayerInfo[]> skins = infos =>
        {
            infos[0].CharacterSkin = Assets.SkinDatabase.CharacterSkins[1];
            infos[1].CharacterSkin = Assets.SkinDatabase.CharacterSkins[2];
        };
        var fighters = Start(skins);
        // Skin 1 brings mass 2 and radius 0.7; the lighter second skin then walks more than twice
        // as far on the same input.
        Assert.Equal(2, fighters[0].GetComponent<Rigidbody2D>().mass);
        Assert.Equal(0.7f, fighters[0].GetComponent<CircleCollider2D>().radius);
        float walked = Walk(fighters[0]);
        Assert.True(Walk(fighters[1]) > walked * 2);

        // The garden's sticky grass adds to the drag.
        fighters = Start(skins, Garden);
        Assert.True(Walk(fighters[0]) < walked * 0.9f);
        Assert.Equal(3, fighters[0].GetComponent<Rigidbody2D>().drag);
    }

    [Fact]
    public void FighterInThePondIsOutUntilBackOnTheRingButFightersOutOfPlayNeverReturn()
    {
        var fighters = Start(arena: Garden);
        // At (0, -3.3) the fighter is out after 0.1 s, and it becomes alive again once it is moved
        // back to the centre.
        fighters[0].GetComponent<Rigidbody2D>().position = new Vector2(0, -3.3f);
        Engine.RunSeconds(0.1f);
        Assert.False(fighters[0].IsAlive);
        fighters[0].GetComponent<Rigidbody2D>().position = Vector2.zero;
        Engine.RunSeconds(0.1f);
        Assert.True(fighters[0].IsAlive);
        // The third fighter's slot was left out of play by a two-player start, so it stays out.
        Assert.False(fighters[2].IsAlive);
    }

    /// <summary>A two-player match with the fighters placed one behind the other on a clear line.</summary>
    private static PlayerController[] Start(System.Action<PlayerInfo[]> setup = null, int arena = 0)
    {
        var fighters = LocalMatch.Start(2, setup, arena);
        fighters[0].GetComponent<Rigidbody2D>().position = new Vector2(-3, -1.5f);
        fighters[1].GetComponent<Rigidbody2D>().position = new Vector2(-1, -1.5f);
        // One frame applies the placed positions before any input is queued.
        Engine.RunFrame();
        return fighters;
    }

    /// <summary>The first fighter runs at the second, which starts the move just before the hit.</summary>
    private static void RunAt(PlayerController[] fighters, string move)
    {
        fighters[0].EnqueueInputs(new PlayerInput { Charge = true, Direction = Vector2.right });
        Engine.RunSeconds(0.5f);
        // Fighter 1's move flag lasts one input, and at the same time Idle releases fighter 0's
        // 0.5 s charge. The 0.3 s run covers the hit.
        fighters[1].EnqueueInputs(new[] { new PlayerInput { Dodge = move == "Dodge", Countermove = move == "Countermove" }, Idle });
        fighters[0].EnqueueInputs(Idle);
        Engine.RunSeconds(0.3f);
    }

    private static float Walk(PlayerController fighter)
    {
        float start = fighter.transform.position.x;
        fighter.EnqueueInputs(new PlayerInput { Direction = Vector2.right });
        // 0.5 s of walking and then 1 s of coasting, so drag has brought the fighter nearly to
        // rest before the displacement is read.
        Engine.RunSeconds(0.5f);
        fighter.EnqueueInputs(Idle);
        Engine.RunSeconds(1);
        return fighter.transform.position.x - start;
    }

    private static Vector2 Velocity(PlayerController fighter)
    {
        return fighter.GetComponent<Rigidbody2D>().velocity;
    }

    /// <summary>
    /// The distance between the first two fighters printed on a screen, which a moving floor that
    /// carries both leaves as it is.
    /// </summary>
    internal static float Distance(string screen)
    {
        // A line such as "fighter Player1 (-3.00, -1.50) alive" splits on '(', ',' and ')' into
        // the two coordinates; the leading space of the second is accepted by float.Parse. For
        // (-3, -1.5) and (-1, -1.5) the result is 2.
        var positions = screen.Split('\n').Where(line => line.StartsWith("fighter Player")).Take(2)
            .Select(line => line.Split('(', ',', ')')).Select(p => new Vector2(Number(p[1]), Number(p[2]))).ToArray();
        return Vector2.Distance(positions[0], positions[1]);
    }

    private static float Number(string text)
    {
        // Invariant culture keeps '.' as the decimal separator whatever the machine's locale.
        return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
    }
}
