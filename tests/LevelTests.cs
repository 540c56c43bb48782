/*
 * Plays Level_Scene through commands and engine steps, then checks the field's tiles, score text,
 * panels, music, sound effects and saved values. Pieces and tiles are compared by their sorted (x,
 * y) cells, and the field's private lists are read through Scene_Setup.Get. Engine objects,
 * Application.persistentDataPath, Save_Load and SceneManager.requested are shared static state, so
 * parallel runs are turned off. Each test object gets a new temporary save folder, which Dispose
 * deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelTests : IDisposable
{
    readonly string saves = Path.Combine(Path.GetTempPath(), "level-tests-" + Guid.NewGuid());

    public LevelTests()
    {
        // Setting the path first makes every Save_Load call in the test use this test's own
        // folder.
        Application.persistentDataPath = saves;
    }

    public void Dispose()
    {
        if (Directory.Exists(saves)) Directory.Delete(saves, true);
    }

    // Runs the scene until its first piece is in the field; colours 1 makes one-colour pieces.
    static Level_Scene Begin(Level_Scene scene, int colours = 1)
    {
        // colorCount is set after the first step and before the wait, so the piece that enters
        // during the wait already has that many colours.
        Engine.Step();
        scene.Field.colorCount = colours;
        scene.Command("wait 0.25");
        return scene;
    }

    static List<MiniBlock> Piece(Level_Scene scene) => Scene_Setup.Get<List<MiniBlock>>(scene.Field, "block");

    static Sprite Colour(Level_Scene scene, int colour) => Scene_Setup.Get<List<Sprite>>(scene.Field, "miniBlockSprites")[colour];

    // Two colours in a checkerboard, so that the piece does not clear itself.
    static List<MiniBlock> Paint(Level_Scene scene)
    {
        List<MiniBlock> piece = Piece(scene);
        for (int i = 0; i < 4; i++) piece[i].GetComponent<SpriteRenderer>().sprite = Colour(scene, i == 0 || i == 3 ? 0 : 1);
        return piece;
    }

    // A settled tile, as a locked piece leaves it.
    static void Place(Level_Scene scene, float x, float y, int colour)
    {
        // The tile is copied from the field's _miniBlock and added to miniBlocks. That list is
        // what clears, falls and the full-field check see.
        MiniBlock tile = UnityEngine.Object.Instantiate(Scene_Setup.Get<MiniBlock>(scene.Field, "_miniBlock"), scene.Field.transform);
        tile.GetComponent<SpriteRenderer>().sprite = Colour(scene, colour);
        tile.transform.position = new Vector3(x, y, 0);
        tile.moveEnable = false;
        Scene_Setup.Get<List<MiniBlock>>(scene.Field, "miniBlocks").Add(tile);
    }

    // A key given is pressed once the piece has locked, before the next one enters.
    static void Drop(Level_Scene scene, string key = "wait 0")
    {
        List<MiniBlock> piece = Piece(scene);
        // The count of 60 bounds the loop, so it ends even if the piece never locks. Pressing down
        // stops once tile 0 no longer moves.
        for (int i = 0; i < 60 && piece[0].moveEnable; i++) scene.Command("down");
        scene.Command(key);
        scene.Command("wait 0.25");
    }

    static (float x, float y)[] Cells(IEnumerable<MiniBlock> tiles) =>
        tiles.Select(t => (t.transform.position.x, t.transform.position.y)).OrderBy(c => c).ToArray();

    /// <summary>
    /// Cells of a 2x2 block with its lower-left corner at (x, y). For example, Square(8, 13) gives
    /// (8,13), (8,14), (9,13), (9,14), the cells where a new piece enters.
    /// </summary>
    static (float, float)[] Square(float x, float y) => new[] { (x, y), (x, y + 1), (x + 1, y), (x + 1, y + 1) };

    [Fact]
    public void Start_shows_the_goal_plays_the_music_sets_the_background_and_brings_the_first_piece()
    {
        Level_Scene scene = new Level_Scene(3, 30);
        scene.Machine.Music_Count = 2;
        scene.Machine.Background_count = 1;
        Begin(scene);

        Assert.Equal("0/30", scene.Score.text);
        Assert.Equal(("Level_3", true), (scene.Music.clip.name, scene.Music.loop));
        // With Background_count 1, the background is entry 1 of the machine's list.
        Assert.Same(scene.Machine.Background[1], scene.Background.sprite);
        Assert.Contains("Fade", scene.UI_Fade.triggers);
        Assert.Equal(Square(8, 13), Cells(scene.Tiles()));
        Assert.Equal(4, scene.Tiles(preview: true).Count);
    }

    [Fact]
    public void A_piece_moves_turns_falls_and_locks_then_the_preview_enters()
    {
        // The console is captured while z is pressed before any piece exists, and the test checks
        // that no text containing Exception was written.
        TextWriter output = Console.Out, log = new StringWriter();
        Console.SetOut(log);
        Level_Scene scene = new Level_Scene();
        Engine.Step();
        scene.Command("z");     // before the first piece is in
        Console.SetOut(output);
        Assert.DoesNotContain("Exception", log.ToString());

        Begin(scene);
        List<MiniBlock> piece = Paint(scene);

        scene.Command("left 4");
        Assert.Equal(Square(7, 13), Cells(piece));

        var before = piece.Select(t => t.transform.position).ToArray();
        scene.Command("z");
        // One z sends each tile to the position of another tile, in the order 1, 3, 0, 2.
        Assert.Equal(new[] { before[1], before[3], before[0], before[2] }, piece.Select(t => t.transform.position));
        Assert.Equal("Rotate", scene.FX[1].clip.name);

        scene.Command("wait 4.3");
        Assert.Equal(Square(7, 12), Cells(piece));

        // Clearing the clip first proves that the lock itself sets Fall.
        scene.FX[2].clip = null;
        List<MiniBlock> preview = scene.Tiles(preview: true);
        Drop(scene, "z");
        // The piece locks on the floor at rows 1 and 2. The z sent after the lock leaves these
        // positions as they were, and the old preview becomes the new piece at (8, 13).
        Assert.Equal(new[] { (7f, 2f), (8f, 2f), (7f, 1f), (8f, 1f) }, piece.Select(t => (t.transform.position.x, t.transform.position.y)));
        Assert.All(piece, t => Assert.False(t.moveEnable));
        Assert.Equal("Fall", scene.FX[2].clip.name);
        Assert.Equal(Square(8, 13), Cells(preview));
        Assert.Empty(scene.Tiles(preview: true).Intersect(preview));
    }

    [Fact]
    public void A_piece_stops_at_the_borders_at_a_tile_beside_it_and_on_a_tile_below()
    {
        Level_Scene scene = Begin(new Level_Scene());
        // A fallSpeed of 1000 keeps the piece in row 13 while it is moved. The field spans columns
        // 1 to 16, so the square stops at 15 on the right and at 1 on the left.
        scene.Field.fallSpeed = 1000;
        List<MiniBlock> piece = Paint(scene);

        scene.Command("right 60");
        Assert.Equal(Square(15, 13), Cells(piece));
        scene.Command("left 60");
        Assert.Equal(Square(1, 13), Cells(piece));

        Place(scene, 3, 13, 2);
        scene.Command("right 60");
        // The tile at (3, 13) is beside the square's right column, so the square cannot move
        // right.
        Assert.Equal(Square(1, 13), Cells(piece));

        Place(scene, 1, 1, 2);
        Place(scene, 2, 1, 2);
        Drop(scene);
        // The square lands on the tiles at (1, 1) and (2, 1), one row up.
        Assert.Equal(Square(1, 2), Cells(piece));
        Assert.All(piece, t => Assert.False(t.moveEnable));
    }

    [Fact]
    public void A_square_clears_with_its_touching_tiles_and_scores_each()
    {
        Level_Scene scene = Begin(new Level_Scene(1, 20));
        Drop(scene);

        // A one-colour piece is itself a square, so all 4 tiles clear and each scores one point.
        Assert.Equal("4/20", scene.Score.text);
        Assert.Equal(Square(8, 13), Cells(scene.Tiles()));
        Assert.Equal("Erase", scene.FX[3].clip.name);
        Assert.Equal(4, Engine.objects.Count(o => o.name == "Effect_Destroy(Clone)"));
    }

    [Fact]
    public void Tiles_above_a_clear_fall_and_a_square_they_make_clears_too()
    {
        Level_Scene scene = Begin(new Level_Scene(1, 20));
        // The score traced: the piece's 4 tiles plus the touching (10, 1) make 5. The two colour-2
        // tiles then fall to rows 1 and 2 and form a square with (11, 1) and (11, 2), adding 4
        // more for 9. Only (16, 1) stays below row 13.
        Place(scene, 10, 1, 0);     // touches the piece's square: cleared with it
        Place(scene, 10, 2, 2);     // then fall into a square with the two beside them
        Place(scene, 10, 3, 2);
        Place(scene, 11, 1, 2);
        Place(scene, 11, 2, 2);
        Place(scene, 16, 1, 1);
        Drop(scene);

        Assert.Equal("9/20", scene.Score.text);
        Assert.Equal(new[] { (16f, 1f) }, Cells(scene.Tiles()).Where(c => c.y < 13));
    }

    [Fact]
    public void Every_16th_piece_is_of_one_colour()
    {
        Level_Scene scene = Begin(new Level_Scene(1, 1000), colours: 4);
        // Begin put piece 1 in the field, and each drop brings the next piece in. After 14 drops
        // the preview holds piece 16. Moving pieces left, right or not at all spreads them so the
        // field does not fill.
        for (int i = 1; i < 15; i++)
        {
            scene.Command(i % 3 == 0 ? "left 60" : i % 3 == 1 ? "right 60" : "wait 0");
            Drop(scene);
        }

        Assert.Single(scene.Tiles(preview: true).Select(t => t.GetComponent<SpriteRenderer>().sprite).Distinct());
    }

    [Fact]
    public void Reaching_the_goal_wins_moves_the_level_on_and_saves_it()
    {
        Level_Scene scene = Begin(new Level_Scene(1, 4));
        Drop(scene);

        Assert.True(scene.UI.Win_Panel.activeSelf);
        Assert.Equal(("Win", false), (scene.Music.clip.name, scene.Music.loop));
        Assert.Equal("1/200", scene.Level_Win.text);
        var machine = scene.Machine;
        // A goal of 4 is met by the first square. The values are saved under keys ending in 0, the
        // profile used when CurrentProfile is not set.
        Assert.Equal((2, 14, 1, 1), (machine.Level, machine.Destroy_block, machine.Music_Count, machine.Background_count));
        Assert.Equal((2, 14, 1, 1), (Save_Load.GetInt("Level0"), Save_Load.GetInt("Destroy_Block0"), Save_Load.GetInt("Music0"), Save_Load.GetInt("BG0")));
    }

    [Fact]
    public void The_win_panel_opens_once_and_pauses_play_with_the_tiles_hidden()
    {
        Level_Scene scene = Begin(new Level_Scene(1, 2));
        Drop(scene);
        List<MiniBlock> piece = Piece(scene);
        var cells = Cells(piece);
        scene.Command("down 20");

        // Level 2 rather than 3 shows the win was taken only once. Twenty down presses leave the
        // piece where it was.
        Assert.Equal((2, 12, "2/2"), (scene.Machine.Level, scene.Machine.Destroy_block, scene.Score.text));
        Assert.Equal(cells, Cells(piece));
        Assert.Empty(scene.Tiles());
        Assert.Empty(scene.Tiles(preview: true));
    }

    [Fact]
    public void Next_level_builds_a_new_field_and_cycles_music_and_background_back_to_0()
    {
        Level_Scene scene = new Level_Scene(1, 4);
        scene.Machine.Music_Count = 5;
        scene.Machine.Background_count = 2;
        Begin(scene);
        Drop(scene);
        // The old field is kept so the test can check it was destroyed. A destroyed object
        // compares equal to null.
        Level_Field old = scene.Field;

        scene.Command("next");
        // After next, Begin's step and wait bring in the new field's first piece.
        Begin(scene);

        Assert.True(old == null);
        Assert.False(scene.UI.Win_Panel.activeSelf);
        Assert.Equal("0/14", scene.Score.text);
        // Music_Count 5 and Background_count 2 both wrap to 0 after the win, which gives Level_1
        // and entry 0.
        Assert.Equal("Level_1", scene.Music.clip.name);
        Assert.Same(scene.Machine.Background[0], scene.Background.sprite);
        Assert.Equal(Square(8, 13), Cells(scene.Tiles()));
    }

    // Rows 1-13 full in two colours that make no square, but for the cells left free.
    static Level_Scene Fill(params (float, float)[] free)
    {
        Level_Scene scene = new Level_Scene();
        // Two steps run before the tiles are placed, and colorCount is never set here, unlike in
        // Begin.
        Engine.Step();
        Engine.Step();
        for (int x = 1; x <= 16; x++)
            for (int y = 1; y <= 13; y++)
                if (!free.Contains((x, y))) Place(scene, x, y, 1 + (x + y) % 2);
        scene.Command("wait 0.25");
        return scene;
    }

    [Fact]
    public void A_full_field_loses_and_saves()
    {
        Level_Scene scene = Fill();

        Assert.True(scene.UI.Loose_Panel.activeSelf);
        Assert.Equal(("Lose", false), (scene.Music.clip.name, scene.Music.loop));
        Assert.Equal("1/200", scene.Level_Loose.text);
        // Losing leaves the level at 1 and saves 10 for Destroy_Block.
        Assert.Equal((1, 10), (Save_Load.GetInt("Level0"), Save_Load.GetInt("Destroy_Block0")));
    }

    [Fact]
    public void The_last_free_pair_of_row_13_takes_the_next_piece()
    {
        Level_Scene scene = Fill((15, 13), (16, 13));

        Assert.False(scene.UI.Loose_Panel.activeSelf);
        // The only free cells are (15, 13) and (16, 13), and the new piece enters there instead of
        // at column 8.
        Assert.Equal(Square(15, 13), Cells(Piece(scene)));
    }

    [Fact]
    public void Level_201_saves_the_profile_done_fades_and_goes_to_the_menu()
    {
        Save_Load.SetInt("CurrentProfile", 2);
        Level_Scene scene = new Level_Scene(201);
        Engine.Step();

        Assert.True(scene.Field == null);
        Assert.Contains("FadeOut", scene.Fade.triggers);
        // With profile 2 current, the done flag goes to Cub2 and Cub0 is left at 0.
        Assert.Equal((1, 0), (Save_Load.GetInt("Cub2"), Save_Load.GetInt("Cub0")));
        scene.Command("wait 2.9");
        // No scene is requested by 2.9 s, and scene 1 is requested by 3.1 s.
        Assert.Equal(-1, SceneManager.requested);
        scene.Command("wait 0.2");
        Assert.Equal(1, SceneManager.requested);
        Assert.Equal(("Menu", true), (scene.Music.clip.name, scene.Music.loop));
    }

    [Fact]
    public void Settings_pause_play_and_hide_the_tiles_until_closed()
    {
        Level_Scene scene = Begin(new Level_Scene());
        List<MiniBlock> piece = Paint(scene);

        foreach (string open in new[] { "escape", "settings" })
        {
            // The clip is cleared first so the test can see that opening the panel plays Button.
            scene.FX[0].clip = null;
            scene.Command(open);
            scene.Command("wait 0.1");
            var cells = Cells(piece);
            scene.Command("down 10");
            Assert.Equal("Button", scene.FX[0].clip.name);
            Assert.True(scene.Audio.Setting_Panel.activeSelf);
            Assert.Equal(cells, Cells(piece));
            Assert.Empty(scene.Tiles());

            scene.Command("close");
            scene.Command("down 3");
            // Tiles() leaves out the preview, so 4 means the piece's tiles are shown again. The
            // changed cells show the piece moves again.
            Assert.Equal(4, scene.Tiles().Count);
            Assert.NotEqual(cells, Cells(piece));
        }
    }

    [Fact]
    public void Save_Load_keeps_one_value_a_key_in_its_file()
    {
        Save_Load.SetInt("Level0", 5);
        Save_Load.SetInt("Level0", 7);

        Assert.Equal((7, 0), (Save_Load.GetInt("Level0"), Save_Load.GetInt("Never")));
        string file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "Save_Data.xml"));
        // Splitting on the key leaves one more part than there are occurrences, so one part after
        // Skip(1) means the key is written once. A key never set reads as 0.
        Assert.Single(file.Split("<Key>Level0</Key>").Skip(1));
    }
}
