/*
 * Runs a falling-piece game on a field of columns 1 to 16, with row 1 as the floor: each piece is
 * a 2x2 of coloured tiles that the player slides, soft-drops and rotates until it locks. On
 * locking, CreateRandBlock scans for same-coloured 2x2 squares, clears each with every tile of
 * that colour joined to it, scores one point per tile, and lets loose tiles and intact groups
 * fall, repeating until nothing changes. A coroutine then waits 0.2 s, moves the preview piece
 * into the field and builds a new preview. miniBlocks holds every field tile, falling ones
 * included, and all collision and match searches read it by exact position. Update stops input and
 * hides the tiles while the settings, win or lose panel is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class Level_Field : MonoBehaviour
{
    /// <summary>
    /// Field width: the sideways checks stop at x - 1 &lt;= 0 and x + 1 &gt;= xField, so tiles stay
    /// in columns 1 to xField - 1.
    /// </summary>
    private int xField = 17;
    /// <summary>
    /// yField - 1, row 13, is the row searched for a free spawn pair when the default spawn is
    /// blocked.
    /// </summary>
    private int yField = 14;

    /// <summary>
    /// Bottom-left cell of a new piece, which then fills columns 8-9 and rows 13-14.
    /// </summary>
    private Vector3 startPosition = new Vector3(8, 13, 0);

    /// <summary>
    /// Set by Update from the panel states every frame; while true, no input or falling runs.
    /// </summary>
    private bool pause;

    /// <summary>
    /// Time gathered toward the next gravity step; reset to 0 after each step.
    /// </summary>
    private float currentTime;
    private float currentMoveTime;
    /// <summary>
    /// Seconds between one-row gravity steps.
    /// </summary>
    public float fallSpeed = 1.0f;
    public float fallSpeed1 = 0.1f;
    /// <summary>
    /// Sprite indexes come from Random.Range(0, colorCount), which gives 0 to colorCount - 1, so it
    /// must not exceed miniBlockSprites.Count.
    /// </summary>
    public int colorCount = 4;

    /// <summary>
    /// True from the start of a spawn coroutine until it places the next piece; it keeps a second
    /// coroutine from starting and blocks rotation.
    /// </summary>
    private bool _spawn_Block = false;

    /// <summary>
    /// Prefab cloned for every tile, parented to this object.
    /// </summary>
    [SerializeField] private MiniBlock _miniBlock;
    /// <summary>
    /// Field tiles, locked or falling, but not the preview; SortMiniBlocks replaces this list with
    /// a reordered copy.
    /// </summary>
    [SerializeField] private List<MiniBlock> miniBlocks;
    [SerializeField] private List<Sprite> miniBlockSprites;
    /// <summary>
    /// The piece under player control; after it locks it stays here until the next spawn replaces
    /// it.
    /// </summary>
    [SerializeField] private List<MiniBlock> block;
    /// <summary>
    /// Preview piece shown beside the field; its tiles join miniBlocks only when it is placed.
    /// </summary>
    [SerializeField] private List<MiniBlock> nextBlock;
    /// <summary>
    /// Every piece list in creation order, so a piece's index here is its creation number, starting
    /// at 0.
    /// </summary>
    [SerializeField] private List<List<MiniBlock>> blocks;

    [SerializeField] private Level_Machine _level_Machine;
    private Level_UI _level_UI;
    private Audio_Setting _audio_Setting;

    /// <summary>
    /// Random pieces made since the last one-colour piece; when it reaches 15 the next preview is
    /// one colour and the count restarts, so every 16th piece is one colour.
    /// </summary>
    private int _block_Count;

    /// <summary>
    /// Level_UI.Instance is set in its Awake, which Unity runs before any Start. The preview must
    /// exist before CreateRandBlock, because the spawn coroutine moves nextBlock into the field.
    /// </summary>
    void Start()
    {
        _level_UI = Level_UI.Instance;
        _audio_Setting = Audio_Setting.Instance;

        blocks = new List<List<MiniBlock>>();
        miniBlocks = new List<MiniBlock>();
        nextBlock = new List<MiniBlock>();

        CreateNextRandBlock();
        CreateRandBlock();
    }

    void Update()
    {
        // Input and falling use the pause value from last frame; the panel checks below set it for
        // the next frame.
        if (!pause)
        {
            MoveBlock();
            RotateBlock(block);

            UserWantLevelMenu();
        }

        // With no panel open every tile is shown again; any open panel pauses and hides them.
        // SetActive runs on every tile every frame in either case.
        if (!_audio_Setting.Setting_Panel.activeSelf && !_level_UI.Win_Panel.activeSelf && !_level_UI.Loose_Panel.activeSelf)
        {
            PauseOff();
        }else if (_audio_Setting.Setting_Panel.activeSelf)
        {
            PauseOn();
        }else if (_level_UI.Win_Panel.activeSelf || _level_UI.Loose_Panel.activeSelf)
        {
            PauseOn();
        }
    }

    #region Move | Rotate
    /// <summary>
    /// Only one of right, left or down is handled per frame, in that priority, while gravity runs
    /// every frame whatever the keys, so holding down moves the piece by both soft drop and
    /// gravity.
    /// </summary>
    private void MoveBlock() //движение блоков 
    {
        if (!pause)
        {
            if (Input.GetKey("right"))
            {
                CheckMoveBlockToRight(block);
            }
            else if (Input.GetKey("left"))
            {
                CheckMoveBlockToLeft(block);
            }
            else if (Input.GetKey("down"))
            {
                CheckMoveBlockToDown(block);
                
            }
            CheckMoveBlockToDownForGame(block);
        }
    }

    /// <summary>
    /// A blocked move still uses up the interval, because the timer resets either way.
    /// </summary>
    private void CheckMoveBlockToRight(List<MiniBlock> block)
    {
        // currentMoveTime is shared by the right, left and down moves. The 0.05 s gate caps
        // sideways moves at about 20 cells per second.
        currentMoveTime += Time.deltaTime;
        if (currentMoveTime > 0.05f)
        {
            if (CheckRightPosition(block))
            {
                MoveBlockToRight(block);
            }

            currentMoveTime = 0;
        }
    }
    /// <summary>
    /// Tests every tile of the piece: false if any would leave the field or would meet a locked
    /// tile in the same whole row. Only tiles with moveEnable false count as obstacles, so the
    /// piece never blocks itself. Rows are compared after truncation, so a tile at y 5.5 during a
    /// soft drop is checked only against locked tiles in row 5.
    /// </summary>
    private bool CheckRightPosition(List<MiniBlock> block)
    {
        bool status = true;

        foreach (MiniBlock mini in block)
        {
            if (mini != null)
            {
                Vector3 pos = mini.transform.position;

                if (pos.x + 1 >= xField)
                {
                    Debug.Log("Right border.");
                    status = false;
                }

                foreach (MiniBlock miniF in miniBlocks)
                {
                    if (!miniF.moveEnable)
                    {
                        if ((int)miniF.transform.position.y == (int)pos.y)
                        {
                            if (miniF.transform.position.x == pos.x + 1)
                            {
                                Debug.Log("Another MiniBlock at Right.");
                                status = false;
                            }
                        }
                    }
                }
            }
        }

        return status;
    }
    /// <summary>
    /// Shifts every tile one column right; callers test the move first.
    /// </summary>
    private void MoveBlockToRight(List<MiniBlock> block)
    {
        foreach (MiniBlock mini in block)
        {
            if (mini != null)
            {
                Vector3 pos = mini.transform.position;
                mini.transform.position = new Vector3(pos.x + 1, pos.y, pos.z);
            }
        }
    }

    /// <summary>
    /// Same as the right move, sharing its timer and 0.05 s gate.
    /// </summary>
    private void CheckMoveBlockToLeft(List<MiniBlock> block)
    {
        currentMoveTime += Time.deltaTime;
        if (currentMoveTime > 0.05f)
        {
            if (CheckLeftPosition(block))
            {
                MoveBlockToLeft(block);
            }

            currentMoveTime = 0;
        }
    }
    /// <summary>
    /// Same test as CheckRightPosition on the left side: x - 1 &lt;= 0 stops a tile at column 1.
    /// </summary>
    private bool CheckLeftPosition(List<MiniBlock> block)
    {
        bool status = true;

        foreach (MiniBlock mini in block)
        {
            if (mini != null)
            {
                Vector3 pos = mini.transform.position;

                if (pos.x - 1 <= 0)
                {
                    Debug.Log("Left border.");
                    status = false;
                }

                foreach (MiniBlock miniF in miniBlocks)
                {
                    if (!miniF.moveEnable)
                    {
                        if ((int)miniF.transform.position.y == (int)pos.y)
                        {
                            if (miniF.transform.position.x == pos.x - 1)
                            {
                                Debug.Log("Another MiniBlock at Left.");
                                status = false;
                            }
                        }
                    }
                }

            }

        }

        return status;
    }
    private void MoveBlockToLeft(List<MiniBlock> block)
    {
        foreach (MiniBlock mini in block)
        {
            if (mini != null)
            {
                Vector3 pos = mini.transform.position;
                mini.transform.position = new Vector3(pos.x - 1, pos.y, pos.z);
            }
        }
    }

    /// <summary>
    /// Soft drop: half a row per step. Any frame longer than 5 ms passes the 0.005 s gate, so in
    /// practice it steps once per frame. When the piece is blocked it locks and asks for a spawn,
    /// as a gravity tick would.
    /// </summary>
    private void CheckMoveBlockToDown(List<MiniBlock> block)
    {
        currentMoveTime += Time.deltaTime;
        if (currentMoveTime > 0.005f)
        {
            if (CheckDownPosition(block))
            {
                foreach (MiniBlock mini in block)
                {
                    if (mini != null)
                    {
                        Vector3 pos = mini.transform.position;
                        // Half-row steps leave y on .5 values, and whole-row gravity keeps the
                        // fraction: 13 to 12.5, then gravity to 11.5. Locking truncates it, so the
                        // piece settles at 11.
                        mini.transform.position = new Vector3(pos.x, pos.y - 0.5f, pos.z);
                    }
                }
            }
            else
            {
                BlockMoveEnableFalse(block);
                CreateRandBlock();
            }

            currentMoveTime = 0;
        }
    }

    /// <summary>
    /// During the 0.2 s spawn wait, block still holds the locked piece. If that piece is blocked
    /// below, this locks it again and calls CreateRandBlock, which reruns the match scan, while
    /// _spawn_Block keeps a second spawn from starting.
    /// </summary>
    private void CheckMoveBlockToDownForGame(List<MiniBlock> block)
    {
        currentTime += Time.deltaTime;
        if (currentTime > fallSpeed)
        {
            if (CheckDownPosition(block))
            {
                MoveBlockToDown(block);
            }
            else
            {
                BlockMoveEnableFalse(block);
                CreateRandBlock();
            }

            currentTime = 0;
        }

        

    }
    /// <summary>
    /// A locked tile's y is compared exactly with (int)pos.y - 1, which works because locked tiles
    /// sit on whole rows: a tile at 6.5 or at 6 both check row 5 in the same column.
    /// </summary>
    private bool CheckDownPosition(List<MiniBlock> block)
    {
        bool status = true;

        foreach (MiniBlock mini in block)
        {
            if (mini != null)
            {
                Vector3 pos = mini.transform.position;

                // "pos.y - 2 < 0" stops a tile whose y is below 2. Because locking truncates y,
                // a piece resting here settles on row 1, the floor of the fall checks.
                if (pos.y - 2 < 0)
                {
                    status = false;
                }

                foreach (MiniBlock miniF in miniBlocks)
                {
                    if (!miniF.moveEnable)
                    {
                        if (miniF.transform.position.y == (int)pos.y - 1)
                        {
                            if (miniF.transform.position.x == pos.x)
                            {
                                Debug.Log("Another MiniBlock at Down.");
                                status = false;
                            }
                        }
                    }
                }
            }
        }

        return status;
    }
    /// <summary>
    /// CheckFieldToFallBlock also uses it to drop whole locked groups.
    /// </summary>
    private void MoveBlockToDown(List<MiniBlock> block)
    {
        foreach (MiniBlock mini in block)
        {
            if (mini != null)
            {
                Vector3 pos = mini.transform.position;
                // A whole row per tick: the fall checks search positions exactly.
                mini.transform.position = new Vector3(pos.x, pos.y - 1 , pos.z);
            }
        }
    }
    /// <summary>
    /// Locks the tiles by dropping the fraction of y, so 7.5 becomes 7 and the tile sits on a whole
    /// row, and by clearing moveEnable so the position checks treat them as obstacles. z is forced
    /// to 0.
    /// </summary>
    private void BlockMoveEnableFalse(List<MiniBlock> block)
    {
        foreach (MiniBlock mini in block)
        {
            if (mini != null)
            {
                mini.transform.position = new Vector3(mini.transform.position.x, (int)mini.transform.position.y, 0);
                mini.moveEnable = false;
            }
        }
    }

    private void RotateBlock(List<MiniBlock> block) //вращения блоков
    {
        // While a spawn is pending there is no falling piece: block is still empty, or it is the
        // piece that has just locked and may have been partly cleared.
        if (!_spawn_Block && (Input.GetKeyDown("z") || Input.GetKeyDown("up")))
        {
            Debug.Log("Rotate Block");
            // The order 0, 1, 3, 2 walks the square bottom-left, top-left, top-right,
            // bottom-right, as PutNextRandBlockInField lays it out. Each tile takes the next one's
            // cell, so the colours turn clockwise by one cell. List order never changes, and each
            // press is the same quarter turn, so the cycle stays in square order after any number
            // of presses.
            MiniBlock mini_1 = block[0];
            MiniBlock mini_2 = block[1];
            MiniBlock mini_3 = block[3];
            MiniBlock mini_4 = block[2];

            if (mini_1 != null)
            {
                // Saved first because mini_1 moves before mini_4 takes its old cell.
                Vector3 pos = mini_1.transform.localPosition;

                mini_1.transform.position = mini_2.transform.position;
                mini_2.transform.position = mini_3.transform.position;
                mini_3.transform.position = mini_4.transform.position;
                mini_4.transform.position = pos;

                Play_Rotate_Sound();
            }
        }
    }
    #endregion

    #region Create | Delete Block
    /// <summary>
    /// Called each time a piece locks: the match-and-fall scan runs first, and a spawn starts only
    /// if none is pending.
    /// </summary>
    private void CreateRandBlock()
    {
        CheckFieldToEraseMiniBlock();

        if (_spawn_Block == false)
        {
            Fall_Block_Sound();
            StartCoroutine(Spawn_Block());
            _spawn_Block = true;
        
        }
    }
    /// <summary>
    /// After the wait, loose tiles fall, which ends in another match scan; only then does the
    /// preview move in and get replaced. _spawn_Block is cleared last, so rotation and further
    /// spawns wait for the new piece.
    /// </summary>
    IEnumerator Spawn_Block()
    {
        yield return new WaitForSeconds(0.2f);

        CheckFieldToFallMiniBlock();

        PutNextRandBlockInField(nextBlock);
        CreateNextRandBlock();

        _spawn_Block = false;
        StopCoroutine(Spawn_Block());
    }

    /// <summary>
    /// Index 0 goes bottom-left, 1 above it, 2 to its right and 3 top-right, the same layout the
    /// preview uses, so each colour keeps its place. Vector3.zero from SearchStartPosition means
    /// the level was lost, and nothing is placed.
    /// </summary>
    private void PutNextRandBlockInField(List<MiniBlock> setBlock)
    {
        Vector3 start = SearchStartPosition();

        if (start != Vector3.zero)
        {
            setBlock[0].transform.position = start;
            setBlock[1].transform.position = new Vector3(start.x, start.y + 1, start.z);
            setBlock[2].transform.position = new Vector3(start.x + 1, start.y, start.z);
            setBlock[3].transform.position = new Vector3(start.x + 1, start.y + 1, start.z);

            block = setBlock;

            foreach (MiniBlock mini in block)
            {
                // Once they are in miniBlocks, the new tiles are seen by the position checks,
                // matching and SetActiveAllMiniBlocks.
                miniBlocks.Add(mini);
            }
        }
    }

    /// <summary>
    /// Appends the new preview to blocks. Tiles are made column by column at x 18.22 and 19.22 and
    /// y 8.5 and 9.5, so the list order is bottom-left, top-left, bottom-right, top-right. Adding 1
    /// to 18.22f gives exactly 19.22f at this size, so each loop runs twice.
    /// </summary>
    private void CreateNextRandBlock()
    {
        nextBlock = new List<MiniBlock>();
        blocks.Add(nextBlock);

        if (_block_Count != 15)
        {
            for (float x = 18.22f; x <= 19.22f; x += 1)
            {
                for (float y = 8.50f; y <= 9.50f; y += 1)
                {
                    MiniBlock mini = CreateRandMiniBlock();
                    mini.transform.position = new Vector3(x, y, 0);
                    nextBlock.Add(mini);
                }
            }

             _block_Count++;
            
        }
        else
        {
            // One colour is drawn once and shared by all four tiles.
            int colorId = Random.Range(0, colorCount);

            for (float x = 18.22f; x <= 19.22f; x += 1)
            {
                for (float y = 8.50f; y <= 9.50f; y += 1)
                {
                    MiniBlock mini = CreateSimilarMiniBlock(colorId);
                    mini.transform.position = new Vector3(x, y, 0);
                    nextBlock.Add(mini);

                    _block_Count = 0;
                }
            }

        }
    }

    private MiniBlock CreateRandMiniBlock()
    {
        MiniBlock mini = Instantiate(_miniBlock, transform);
        // The colour is drawn separately for each tile.
        mini.GetComponent<SpriteRenderer>().sprite = miniBlockSprites[Random.Range(0, colorCount)];

        return mini;
    }

    private MiniBlock CreateSimilarMiniBlock(int colorId)
    {
        MiniBlock mini = Instantiate(_miniBlock, transform);
        mini.GetComponent<SpriteRenderer>().sprite = miniBlockSprites[colorId];

        return mini;
    }
    #endregion

    #region Check Field
    /// <summary>
    /// After the sort puts the bottom row first, each tile is treated as the bottom-left of a
    /// square: the walk goes up, right, down and left, and each step needs the same sprite. The
    /// fourth lookup therefore lands back on the starting cell. For a red tile at (3,2) it checks
    /// for red at (3,3), (4,3), (4,2) and then (3,2).
    /// </summary>
    private void CheckFieldToEraseMiniBlock()
    {
        SortMiniBlocks();

        for (int i = 0; i < miniBlocks.Count; i++)
        {
            MiniBlock miniblock = miniBlocks[i];
            Vector3 miniblock_Pos = miniblock.transform.position;
            Sprite miniblock_Sprite = miniblock.GetComponent<SpriteRenderer>().sprite;

            MiniBlock miniblock_1 = SearchMini(miniblock_Sprite, miniblock_Pos.x, miniblock_Pos.y + 1);
            if (miniblock_1)
            {
                Vector3 miniblock_1_Pos = miniblock_1.transform.position;
                Sprite miniblock_1_Sprite = miniblock_1.GetComponent<SpriteRenderer>().sprite;
                MiniBlock miniblock_2 = SearchMini(miniblock_1_Sprite, miniblock_1_Pos.x + 1, miniblock_1_Pos.y);
                if (miniblock_2)
                {
                    Vector3 miniblock_2_Pos = miniblock_2.transform.position;
                    Sprite miniblock_2_Sprite = miniblock_2.GetComponent<SpriteRenderer>().sprite;
                    MiniBlock miniblock_3 = SearchMini(miniblock_2_Sprite, miniblock_2_Pos.x, miniblock_2_Pos.y - 1);
                    if (miniblock_3)
                    {
                        Vector3 miniblock_3_Pos = miniblock_3.transform.position;
                        Sprite miniblock_3_Sprite = miniblock_3.GetComponent<SpriteRenderer>().sprite;
                        MiniBlock miniblock_4 = SearchMini(miniblock_3_Sprite, miniblock_3_Pos.x - 1, miniblock_3_Pos.y);
                        if (miniblock_4)
                        {
                            Debug.Log("--------------Find All 4 MINI.--------");
                            Play_Erase_Sound();

                            List<MiniBlock> miniToDelList = new List<MiniBlock>();
                            miniToDelList.Add(miniblock_1);
                            miniToDelList.Add(miniblock_2);
                            miniToDelList.Add(miniblock_3);
                            miniToDelList.Add(miniblock_4);

                            // The square grows to every same-sprite tile joined to it, and each of
                            // those is scored and destroyed. Falling and a fresh scan follow at
                            // once, so chains resolve before this loop goes on.
                            DestroyMini(SearchNearMiniToDel(miniToDelList));

                            CheckFieldToFallMiniBlock();

                            CheckFieldToEraseMiniBlock();
                        }
                    }

                }
            }
        }

        // The whole-group fall check runs after the scan; if any group moves, that check starts
        // another scan.
        CheckFieldToFallBlock();
    }
    /// <summary>
    /// A group found with two empty cells below drops one row in that pass, and the recursion
    /// through CheckFieldToEraseMiniBlock repeats passes until none moves. A group resting on row 5
    /// with rows 4 and 3 empty below drops to 4, then to 3.
    /// </summary>
    private void CheckFieldToFallBlock()
    {
        bool move = false;

        for (int i = 0; i < miniBlocks.Count; i++)
        {
            MiniBlock miniblock = miniBlocks[i];
            Vector3 miniblock_Pos = miniblock.transform.position;

            // Finds 2x2 groups that share a blockId and have two empty cells beneath, then moves
            // them down a row. Tiles at row 1 are already on the floor.
            if (miniblock_Pos.y != 1)
            {
                MiniBlock miniblock_0 = SearchMini(miniblock_Pos.x + 1, miniblock_Pos.y);
                MiniBlock miniblock_1 = SearchMini(miniblock_Pos.x, miniblock_Pos.y + 1);
                MiniBlock miniblock_2 = SearchMini(miniblock_Pos.x + 1, miniblock_Pos.y + 1);

                if (miniblock_0 != null && miniblock_1 != null && miniblock_2 != null)
                {
                    if (miniblock_0.blockId == miniblock.blockId && miniblock_1.blockId == miniblock.blockId && miniblock_2.blockId == miniblock.blockId)
                    {
                        MiniBlock miniblock_0_d = SearchMini(miniblock_Pos.x, miniblock_Pos.y - 1);
                        MiniBlock miniblock_0_d_1 = SearchMini(miniblock_Pos.x + 1, miniblock_Pos.y - 1);

                        if (miniblock_0_d == null && miniblock_0_d_1 == null)
                        {
                            List<MiniBlock> moveBlock = new List<MiniBlock>();
                            moveBlock.Add(miniblock);
                            moveBlock.Add(miniblock_0);
                            moveBlock.Add(miniblock_1);
                            moveBlock.Add(miniblock_2);

                            MoveBlockToDown(moveBlock);
                            move = true;
                        }
                    }
                }

            }
        }

        if (move)
        {
            CheckFieldToEraseMiniBlock();
        }
    }

    /// <summary>
    /// Ascending by y, then by x, so scans start at the bottom row and go left to right.
    /// </summary>
    private void SortMiniBlocks()
    {
        var sortList = miniBlocks.OrderBy(miniBlock => miniBlock.transform.position.y).ThenBy(miniBlock => miniBlock.transform.position.x);
        miniBlocks = sortList.ToList();
    }

    /// <summary>
    /// Unity destroys objects at the end of the frame, so removing the tile from miniBlocks is what
    /// stops searches from finding it straight away.
    /// </summary>
    private void DestroyMini(MiniBlock mini)
    {
       
         miniBlocks.Remove(mini);
        Destroy(mini.gameObject);
        Destroy(mini);

       
    }

    /// <summary>
    /// Each tile adds one point through the Score setter, which may open the win panel during this
    /// loop. A red square joined to two more red tiles scores 6.
    /// </summary>
    private void DestroyMini(List<MiniBlock> miniToDelList)
    {
        for (int i = 0; i < miniToDelList.Count; i++)
        {
            _level_UI.Score = _level_UI.Score +1;

            ParticleSystem effect = Instantiate(miniToDelList[i].Effect_Destroy);
            effect.transform.position = miniToDelList[i].transform.position;
            effect.Play();
            DestroyMini(miniToDelList[i]);
        }
    }
    

    /// <summary>
    /// Per-tile gravity for tiles whose blockId is not shared by exactly four tiles. A tile above
    /// row 1 with nothing in its column on the next truncated row drops one row, and the scan is
    /// called again at once; a tile over empty rows 5 to 1 reaches row 1 after five such calls. A
    /// match scan follows.
    /// </summary>
    private void CheckFieldToFallMiniBlock()
    {
        for (int i = 0; i < miniBlocks.Count; i++)
        {
            MiniBlock miniblock = miniBlocks[i];

            if (CheckMiniIdInBlock(miniblock))
            {
                Vector3 miniblockPos = miniblock.transform.position;

                if ((int)miniblockPos.y != 1)
                {
                    int count = 0;

                    for (int j = 0; j < miniBlocks.Count; j++)
                    {
                        MiniBlock miniblock_1 = miniBlocks[j];
                        Vector3 miniblock_1_pos = miniblock_1.transform.position;

                        if (miniblock != miniblock_1 && miniblock_1_pos.x == miniblockPos.x && (int)miniblock_1_pos.y == (int)miniblockPos.y - 1)
                        {
                            count++;
                        }
                    }

                    if (count == 0)
                    {
                        miniblock.transform.position = new Vector3(miniblockPos.x, miniblockPos.y - 1, miniblockPos.z);
                        CheckFieldToFallMiniBlock();
                    }
                }
            }
        }

        CheckFieldToEraseMiniBlock();
    }

    /// <summary>
    /// The count includes the tile itself. It returns false only when exactly four tiles, a whole
    /// piece's worth, share the blockId; any other count returns true.
    /// </summary>
    private bool CheckMiniIdInBlock(MiniBlock mini)
    {
        int count = 0;
        bool status = false;

        foreach (MiniBlock miniFind in miniBlocks)
        {
            if (mini.blockId == miniFind.blockId)
            {
                count++;
            }
        }

        if (count == 4)
        {
            status = false;
        }
        else
        {
            status = true;
        }

        return status;
    }
    /// <summary>
    /// True when the tile's blockId equals the list's index in blocks; IndexOf gives -1 for a list
    /// not in blocks.
    /// </summary>
    private bool CheckMiniIdInBlock(List<MiniBlock> block, MiniBlock mini)
    {
        bool status = false;

        int idBlock = blocks.IndexOf(block);
        int idMini = mini.blockId;

        if (idBlock == idMini)
        {
            status = true;
        }

        return status;
    }
    #endregion

    /// <summary>
    /// Pausing hides every field and preview tile by deactivating it; PauseOff shows them again.
    /// </summary>
    private void PauseOn()
    {
        pause = true;
        SetActiveAllMiniBlocks(false);
    } 
    private void PauseOff()
    {
        pause = false;
        SetActiveAllMiniBlocks(true);
    }
    private void SetActiveAllMiniBlocks(bool status)
    {
        foreach(MiniBlock block in miniBlocks)
        {
            if (block != null){ block.gameObject.SetActive(status); }
        }
        foreach(MiniBlock block in nextBlock)
        {
            if(block != null){ block.gameObject.SetActive(status); }
        }
    }

    /// <summary>
    /// The default start is used when row 12 under columns 8 and 9 is empty. Otherwise every free
    /// pair of adjacent cells in row 13, from columns 1-2 to 15-16, is collected and one is picked
    /// at random. With none free the level is lost, and Vector3.zero is returned to mean nothing
    /// should be placed.
    /// </summary>
    private Vector3 SearchStartPosition()
    {
        Vector3 returnPos = startPosition;

        if (SearchMini(startPosition.x, startPosition.y - 1) != null || SearchMini(startPosition.x +1,startPosition.y - 1) != null)
        {
            List<Vector3> pos = new List<Vector3>();

            int y = yField - 1;
            for(int i = 1; i < xField - 1; i++)
            {
                MiniBlock m1 = SearchMini(i, y);
                MiniBlock m2 = SearchMini(i+1, y);

                if(m1 == null && m2 == null)
                {
                    pos.Add(new Vector3(i, y, 0));
                }
            }

            if (pos.Count == 0)
            {
                LoseLevel();
                returnPos = Vector3.zero;
            }else
                returnPos = pos[Random.Range(0, pos.Count)];
        }

        return returnPos; 
    }

    /// <summary>
    /// Linear scan that returns the first tile at exactly (x, y), or null. Because it uses float
    /// equality, a tile on a half row is found only by its half-row coordinates.
    /// </summary>
    private MiniBlock SearchMini(float x, float y)
    {
        for (int i = 0; i < miniBlocks.Count; i++)
        {
            MiniBlock mini_1 = miniBlocks[i];
            Vector3 mini_1_Pos = mini_1.transform.position;
            if (mini_1_Pos.x == x && mini_1_Pos.y == y)
            {
                return mini_1;
            }
        }

        return null;
    }
    /// <summary>
    /// Same scan, but the sprite must also be the same object.
    /// </summary>
    private MiniBlock SearchMini(Sprite sprite,float x, float y)
    {
        for (int i = 0; i < miniBlocks.Count; i++)
        {
            MiniBlock mini_1 = miniBlocks[i];
            Vector3 mini_1_Pos = mini_1.transform.position;
            if (mini_1.GetComponent<SpriteRenderer>().sprite == sprite && mini_1_Pos.x == x && mini_1_Pos.y == y)
            {
                return mini_1;
            }
        }

        return null;
    }

    /// <summary>
    /// Update then keeps the game paused for as long as the lose panel stays active.
    /// </summary>
    private void LoseLevel()
    {
        PauseOn();
        _level_UI.Show_Panel_Loose();
    }

    private void Play_Rotate_Sound()
    {
        _audio_Setting.Play_FX_Level(0, 1);
    }
    private void Fall_Block_Sound()
    {
        _audio_Setting.Play_FX_Level(1, 2);
    }
    private void Play_Erase_Sound()
    {
        _audio_Setting.Play_FX_Level(2, 3);
    }
    /// <summary>
    /// Update calls this only while the game is not paused, so Escape is ignored during a pause.
    /// </summary>
    private void UserWantLevelMenu()
    {
        if (Input.GetKeyDown("escape"))
        {
            PauseOn();
            _level_UI.Show_Setting_Level();
        }
    }

    /// <summary>
    /// Flood fill by colour: the loop reads fullList.Count again on each pass, so tiles added
    /// during the loop are visited too and their neighbours are added in turn. The Contains checks
    /// keep each tile in the list once. Neighbour rows use the truncated y. A red square plus red
    /// tiles at (5,2) and (6,2) next to its corner at (4,2) returns all six.
    /// </summary>
    private List<MiniBlock> SearchNearMiniToDel(List<MiniBlock> block)
    {
        List<MiniBlock> fullList = new List<MiniBlock>();

        bool coincidence = false;

        for (int i = 0; i < block.Count; i++)
        {
            fullList.Add(block[i]);
        }

        for (int i = 0; i < fullList.Count; i++)
        {
            MiniBlock miniblock = fullList[i];
            Vector3 miniblockPos = miniblock.transform.position;
            Sprite miniblockSprite = miniblock.GetComponent<SpriteRenderer>().sprite;

            MiniBlock miniblock_1 = SearchMini(miniblockSprite, miniblockPos.x, (int)miniblockPos.y + 1);
            MiniBlock miniblock_2 = SearchMini(miniblockSprite, miniblockPos.x + 1, (int)miniblockPos.y);
            MiniBlock miniblock_3 = SearchMini(miniblockSprite, miniblockPos.x, (int)miniblockPos.y - 1);
            MiniBlock miniblock_4 = SearchMini(miniblockSprite, miniblockPos.x - 1, (int)miniblockPos.y);

            if (miniblock_2 != null && !fullList.Contains(miniblock_2))
            {
                fullList.Add(miniblock_2);
                coincidence = true;
            }
            if (miniblock_1 != null && !fullList.Contains(miniblock_1))
            {
                fullList.Add(miniblock_1);
                coincidence = true;
            }
            if (miniblock_3 != null && !fullList.Contains(miniblock_3))
            {
                fullList.Add(miniblock_3);
                coincidence = true;
            }
            if (miniblock_4 != null && !fullList.Contains(miniblock_4))
            {
                fullList.Add(miniblock_4);
                coincidence = true;
            }
        }

        if (coincidence)
        {
            SearchNearMiniToDel(fullList);
        }

        return fullList;
    }
}
