/*
 * Builds the game scene from code and drives it from text commands. Build makes the prefabs under
 * the builder's inactive holder first, then the controller, the board and its interface, and wires
 * the board to each part before s.Start switches everything on at once. Command maps words to
 * clicks, drags or the button handlers of the board and controller, then waits Session.Settle so
 * the animations can play out. GridAt and Screen use the help board's grids in place of the main
 * board's while the help board is active. Screen prints both boards, the scores, energy, poles and
 * floating numbers as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// The game scene as its scene file would wire it: the board, its buffer, energy bar, random-remove button, electric
// poles, help board, dialogs and texts, with blank placeholder art and silent clips.
public class GameScene
{
    /// <summary>
    /// These references are kept after Build so that Command and Screen can reach the board,
    /// controller, help board, pole, pole button and badge object.
    /// </summary>
    public Board Board;
    public GameController Controller;
    public HelpBoard Help;
    public ElectricPole Pole;
    public Transform PoleButton;
    public GameObject Badge;

    public static GameScene Build()
    {
        SceneBuilder s = new SceneBuilder("Game");
        GameScene scene = new GameScene();
        // Twenty sprites named "0" to "19" are registered under the single resource name
        // BlkNumbers_Effect.
        for (int i = 0; i < 20; i++) Resources.Register("BlkNumbers_Effect", new Sprite(i.ToString(), new Vector2(1, 1)));

        Camera cam = s.Add<Camera>("Main Camera", null, new Vector3(0, 0, -10), "MainCamera");
        // This colour equals skyColors[0] below, and Screen looks the camera colour up in that
        // list to report the sky index.
        cam.backgroundColor = new Color32(40, 80, 160, 255);
        Transform canvas = s.Obj("Canvas", null).transform;

        // Prefabs.
        GameObject sound = s.Obj("SoundPlayer", s.Prefabs);
        sound.AddComponent<AudioSource>();
        sound.AddComponent<SoundPlayer>();

        // The grid prefab carries the tag Grid, a collider of radius 0.45 and an Animator whose
        // isFocusOn flag Screen reads as the selection.
        GameObject grid = s.Obj("Grid", s.Prefabs, Vector3.zero, "Grid");
        s.Sprite(grid);
        s.Circle(grid, 0.45f);
        grid.AddComponent<Animator>();
        BlockGrid gridScript = grid.AddComponent<BlockGrid>();
        gridScript.effect = s.Particles("Effect", grid.transform);
        gridScript.ColorDefault = new Color32(200, 200, 200, 255);
        gridScript.ColorOnlyColor = new Color32(90, 90, 90, 255);

        GameObject block = s.Obj("Block", s.Prefabs);
        s.Sprite(block);
        // The block's collider is added disabled.
        s.Circle(block, 0.45f, false);
        Block blockScript = block.AddComponent<Block>();
        blockScript.srNumber = s.Sprite(s.Obj("Number", block.transform));
        blockScript.effect = s.Particles("Effect", block.transform);
        blockScript.OnlyNumberModeColor = new Color32(255, 255, 255, 255);
        block.AddComponent<SuperSpriteTrail>();

        GameObject blockGo = s.Obj("BlockGo", s.Prefabs);
        BlockGo blockGoScript = blockGo.AddComponent<BlockGo>();
        blockGoScript.baseBlocks = s.Obj("Base", blockGo.transform).transform;
        // Six trail parts each get a transform and a TrailRenderer at the same index in the two
        // lists.
        for (int i = 0; i < 6; i++)
        {
            GameObject part = s.Obj("Part" + i, blockGo.transform);
            s.Sprite(part);
            blockGoScript.singleParts.Add(part.transform);
            blockGoScript.singlePartsRender.Add(part.AddComponent<TrailRenderer>());
        }

        // Selectors carry the tag SelBlock and sit at z=-1, nearer the camera at z=-10 than the
        // grids at z=0.
        GameObject selBlock = s.Obj("SelBlock", s.Prefabs, new Vector3(0, 0, -1), "SelBlock");
        s.Circle(selBlock, 0.4f);
        selBlock.AddComponent<SelBlock>();

        GameObject bullet = s.Obj("Bullet", s.Prefabs);
        s.Sprite(bullet);

        GameObject number = s.Obj("ScoreNumber", s.Prefabs);
        number.AddComponent<Rigidbody>();
        // The floating score number uses the first damage-number prefab script, with lifespan 2,
        // size 1, speed 1 and an upward launch.
        DNS_Prefab_1 numberScript = number.AddComponent<DNS_Prefab_1>();
        numberScript.ui_Text = s.Text("Text", number.transform);
        numberScript.number_Lifespan = 2;
        numberScript.number_Size = 1;
        numberScript.number_Speed = 1;
        numberScript.launch_Velocity = Vector3.up;

        // Scene objects.
        GameObject controllerGo = s.Obj("GameController", null);
        GameController controller = controllerGo.AddComponent<GameController>();
        controller.dlgIAP = s.Obj("DlgIAP", canvas);
        controller.dlgIAP.SetActive(false);
        controller.gemsNumText = s.Text("Gems", canvas);
        // With rect set to true the object gets a RectTransform, which the cast needs; the same
        // holds for every rect object below.
        controller.gemPanel = (RectTransform)s.Obj("GemPanel", canvas, default(Vector3), null, true).transform;

        GameObject boardGo = s.Obj("Board", null);
        Board board = boardGo.AddComponent<Board>();
        // hNum is the column count that Screen passes to Grids, so 5 columns by 8 rows gives grids
        // 0 to 39.
        board.startBlockNum = 14;
        board.hNum = 5;
        board.vNum = 8;
        board.gridPreb = grid;
        board.GridsTrans = s.Obj("Grids", boardGo.transform).transform;
        board.gridSpace = 0.1f;
        board.blockPreb = block;
        board.nameOfSaveData = "HexMergeSave";
        board.bestScoreText = s.Text("BestScore", canvas);
        board.bestScoreBlk = s.Add<Image>("BestBlock", canvas);
        board.bestScoreBlkVal = s.Add<Image>("BestBlockValue", canvas);
        board.curScore = s.Text("Score", canvas);
        board.backgroundMusic = s.Add<AudioSource>("Music", null);
        // Every public AudioClip field on Board gets the silent clip, through reflection.
        foreach (var clip in typeof(Board).GetFields().Where(f => f.FieldType == typeof(AudioClip))) clip.SetValue(board, s.Silence);
        board.blockCombo = new List<AudioClip> { s.Silence, s.Silence, s.Silence };
        board.blockGos = new List<AudioClip> { s.Silence };
        board.SoundPlayer = sound;
        board.btnPause = s.Obj("BtnPause", canvas);
        board.btnResume = s.Obj("BtnResume", canvas);
        // The pause panel starts at x=10, where the hide marker also sits, while the show marker
        // sits at x=0.
        board.panelPause = (RectTransform)s.Obj("PanelPause", canvas, new Vector3(10, 0, 0), null, true).transform;
        board.panelPauseHide = (RectTransform)s.Obj("PanelPauseHide", canvas, new Vector3(10, 0, 0), null, true).transform;
        board.panelPauseShow = (RectTransform)s.Obj("PanelPauseShow", canvas, new Vector3(0, 0, 0), null, true).transform;
        board.panelPauseBtn = s.Obj("PanelPauseBtn", canvas);
        board.btnSoundOff = s.Obj("BtnSoundOff", canvas);
        board.btnSoundOn = s.Obj("BtnSoundOn", canvas);
        // Delete-button markers: the button and its shown marker sit at x=0 and the hidden marker
        // at x=10, all at y=-6.
        board.btnDelRandom = (RectTransform)s.Obj("BtnDelRandom", canvas, new Vector3(0, -6, 0), null, true).transform;
        board.btnDelShow = (RectTransform)s.Obj("BtnDelShow", canvas, new Vector3(0, -6, 0), null, true).transform;
        board.btnDelHide = (RectTransform)s.Obj("BtnDelHide", canvas, new Vector3(10, -6, 0), null, true).transform;
        // Twenty block colours; i=5 gives (60,195,35), and the third channel peaks at 133 for
        // i=19, so the modulo never wraps.
        for (int i = 0; i < 20; i++) board.blockColors.Add(new Color32((byte)(i * 12), (byte)(255 - i * 12), (byte)(i * 7 % 255), 255));
        board.helpBtnPanel = s.Obj("HelpBtnPanel", canvas);
        board.skyColorIdx = s.Text("SkyColorIdx", canvas);
        board.skyColors = new List<Color32> { new Color32(40, 80, 160, 255), new Color32(20, 20, 40, 255), new Color32(160, 90, 40, 255), new Color32(30, 120, 60, 255) };
        // The game-over button starts at x=8.35, and Screen reports GAME OVER once its x falls
        // below 6.
        board.btnGameOver = s.Obj("BtnGameOver", canvas, new Vector3(8.35f, 0, 0));
        board.preBlockGo = blockGo;
        board.ExchgScoreText = s.Text("ExchgScore", canvas);
        board.appVersion = s.Text("AppVersion", canvas);
        board.preBullet = bullet;
        board.SelBoard = s.Obj("SelBoard", null);
        // Five progress markers are stacked from y=-2 to y=2 at x=-2.8.
        for (int i = 0; i < 5; i++) board.objLeftProgress.Add(s.Obj("Progress" + i, canvas, new Vector3(-2.8f, -2 + i, 0)).transform);
        board.objProgressLeftSpawner = s.Particles("ProgressLeft", null);
        board.objProgressRightSpawner = s.Particles("ProgressRight", null);
        board.gameAid = s.Add<GameAid>("GameAid", null);

        BadgeExchg badge = s.Add<BadgeExchg>("BadgeExchg", canvas);
        badge.badge = s.Obj("Badge", badge.transform);
        board.clsBadgeExchg = badge;

        // The score spawner sits at y=5 and holds only the ScoreNumber prefab.
        DNS_PrefabSpawner spawner = s.Add<DNS_PrefabSpawner>("ScoreAddSpawner", null, new Vector3(0, 5, 0));
        spawner.DNS_Prefabs = new[] { number };
        board.ScoreAddSpawner = spawner;

        // The board's buffer preview point sits at y=-5 under the board, and the help board's at
        // y=-4 under its own object.
        BlockBuffer buffer = BuildBuffer(s, boardGo.transform, -5, block, sound);
        board.preBlockBuffer = buffer;

        EnegyBar bar = s.Add<EnegyBar>("EnegyBar", canvas, new Vector3(-2, 5.5f, 0));
        bar.gameObject.AddComponent<Animator>();
        // Five segment positions go with an energy max of 4.
        bar.segPos = new List<float> { 0, 0.5f, 1, 1.5f, 2 };
        bar.enegyMax = 4;
        bar.line = s.Add<LineRenderer>("Line", bar.transform);
        board.enegyBar = bar;

        // The random-remove button is a child of the btnDelRandom transform.
        BtnRandDel randDel = s.Add<BtnRandDel>("BtnRandDel", board.btnDelRandom);
        randDel.gemsIcon = s.Obj("GemsIcon", randDel.transform);
        randDel.curCount = s.Text("CurCount", randDel.transform);
        randDel.btnText = s.Text("BtnText", randDel.transform);
        board.btnRandDel = randDel;

        ElectricPole pole = s.Add<ElectricPole>("ElectricPole", null, new Vector3(2.5f, 5.5f, 0));
        // The pole button carries the tag ElectricPole and a collider of radius 0.4; the pole
        // command starts its drag here.
        scene.PoleButton = s.Obj("PoleButton", pole.transform, Vector3.zero, "ElectricPole").transform;
        s.Circle(scene.PoleButton.gameObject, 0.4f);
        pole.SelBoard = board.SelBoard;
        pole.Focus = s.Obj("Focus", pole.transform);
        pole.PreSelBlock = selBlock;
        pole.souls = new List<GameObject> { s.Obj("Soul0", pole.transform), s.Obj("Soul1", pole.transform) };
        pole.EventSystem = s.Obj("EventSystem", null);
        pole.ObjSoundPlayer = sound;
        pole.PlasmaLines = s.Add<AudioSource>("PlasmaLines", pole.transform);
        // Four poles stand 0.2 apart, each with an arc aimed at the shared Focus and its own
        // countdown text; Screen counts the active poles and reads the first active text.
        for (int i = 0; i < 4; i++)
        {
            GameObject p = s.Obj("Pole" + i, pole.transform, new Vector3(i * 0.2f, 0, 0));
            pole.Poles.Add(p);
            EmitToTarget arc = s.Add<EmitToTarget>("Arc", p.transform);
            arc.Target = pole.Focus.transform;
            arc.nodes.Add(arc.gameObject.AddComponent<Xft.EffectLayer>());
            pole.emitToTargets.Add(arc);
            pole.TextPoles.Add(s.Text("PoleText" + i, pole.transform));
        }
        board.electricPole = pole;

        // The help board plays its tutorial below the table, where the camera moves for it.
        GameObject helpGo = s.Obj("HelpBoard", null, new Vector3(0, -22, 0));
        HelpBoard help = helpGo.AddComponent<HelpBoard>();
        // The help board has 5 columns and 4 rows, so its grids run from 0 to 19.
        help.hNum = 5;
        help.vNum = 4;
        help.gridPreb = grid;
        help.GridsTrans = s.Obj("HelpGrids", helpGo.transform).transform;
        help.gridSpace = 0.1f;
        help.preBlockBuffer = BuildBuffer(s, helpGo.transform, -4, block, sound);
        // The help buffer gets a back reference to its help board.
        help.preBlockBuffer.helpBoard = help;
        help.blockPreb = block;
        help.SoundPlayer = sound;
        // The four start values pair index by index with the four start positions, and moveStepPos
        // lists four further grid indices.
        help.startBlockVal = new List<int> { 1, 1, 1, 1 };
        help.startBlockPos = new List<int> { 0, 1, 5, 13 };
        help.moveStepPos = new List<int> { 13, 6, 6, 19 };
        help.areaMask = s.Obj("AreaMask", helpGo.transform);
        s.Sprite(help.areaMask);
        help.helpFinger = s.Obj("HelpFinger", helpGo.transform);
        help.btnHelpPanel = s.Obj("BtnHelpPanel", helpGo.transform);
        help.btnToPlay = s.Obj("BtnToPlay", helpGo.transform);
        board.gameHelpBoard = helpGo;

        // Everything is wired before the root turns on, so each Awake already sees its fields set.
        s.Start();
        scene.Board = board;
        scene.Controller = controller;
        scene.Help = help;
        scene.Pole = pole;
        scene.Badge = badge.badge;
        return scene;
    }

    /// <summary>A command as the player's input or a scene button's press; false when it is not one of the game's.</summary>
    public bool Command(Session session, string[] w)
    {
        // Only w[1] is used; arg is null when it is missing, and sky then passes -1.
        string arg = w.Length > 1 ? w[1] : null;
        switch (w[0])
        {
            case "click":
                // click N presses and then releases over grid N's position, one frame each.
                session.Click(GridAt(int.Parse(arg)).transform.position);
                break;
            case "pole":
                // pole N drags from the pole button to grid N: it presses on the button, moves
                // there with the button still held and releases, one frame per step.
                Vector3 grid = GridAt(int.Parse(arg)).transform.position;
                session.Mouse(PoleButton.position, true);
                session.Frames(1);
                session.Mouse(grid, true);
                session.Frames(1);
                session.Mouse(grid, false);
                session.Frames(1);
                break;
            case "pause": Board.OnGamePause(); break;
            case "resume": Board.OnGameResume(); break;
            case "restart": Board.OnGameResume(true); break;
            case "renew": Board.ReNew(); break;
            case "test": Board.ReNewTest(); break;
            // Any argument other than off turns the sound on, including no argument at all.
            case "sound": Board.OnSwitchSoundPlay(arg != "off"); break;
            case "sky": Board.ChangeSkyColor(arg == null ? -1 : int.Parse(arg)); break;
            case "mode": Board.ChangeGameMode(); break;
            case "randdel": Board.RandRemove(1); break;
            case "delcount": Board.btnRandDel.DoAddDelCount(); break;
            case "help": Board.OnGamePauseFromHelp(); break;
            case "play": Board.OnGameResumeFromHelp(); break;
            case "gems":
                int n = int.Parse(arg);
                // A negative count subtracts, so gems -3 calls SubGem(3).
                if (n >= 0) Controller.AddGems(n); else Controller.SubGem(-n);
                break;
            case "iapclose": Controller.HideIAPDlg(); break;
            // attack takes world X and Y and uses z=0.
            case "attack": Board.AttackBlk(new Vector3(Session.Number(w[1]), Session.Number(w[2]), 0)); break;
            default: return false;
        }
        // Every game command ends with Settle seconds, which is 1.5 s or 45 frames at 30 per
        // second.
        session.Wait(Session.Settle);
        return true;
    }

    /// <summary>
    /// The help board counts as up while its object is active.
    /// </summary>
    public bool HelpUp => Board.gameHelpBoard.activeSelf;

    /// <summary>
    /// Index N refers to the help board's grids while it is up and to the main board's otherwise;
    /// an index out of range throws ArgumentOutOfRangeException, which Session.Run reports as the
    /// expected form.
    /// </summary>
    public BlockGrid GridAt(int index) => (HelpUp ? Help.blockGrids : Board.blockGrids)[index];

    /// <summary>
    /// An empty grid prints as a dot.
    /// </summary>
    public static string Value(BlockGrid grid) => grid.block == null ? "." : grid.block.blockValue.ToString();

    // A board as rows of cells "index:value", the top row first; "*" marks the selected grid.
    static void Grids(StringBuilder sb, List<BlockGrid> grids, int columns)
    {
        // Rows print top first: with 40 grids and 5 columns, row runs from 7 down to 0, and the
        // first line shows grids 35 to 39.
        for (int row = grids.Count / columns - 1; row >= 0; row--)
        {
            sb.Append("  ");
            for (int col = 0; col < columns; col++)
            {
                BlockGrid g = grids[row * columns + col];
                // The selection is read from the isFocusOn flag of the grid's Animator.
                bool selected = g.GetComponent<Animator>().GetBool("isFocusOn");
                // Each cell is padded to 7 characters; for example, selected grid 12 holding 3
                // prints as "12:*3".
                sb.Append((g.gridIdx + ":" + (selected ? "*" : "") + Value(g)).PadRight(7));
            }
            sb.AppendLine();
        }
    }

    public string Screen()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("board (grid = row*5+column; odd columns stand half a row higher):");
        Grids(sb, Board.blockGrids, Board.hNum);
        // Empty buffer slots drop out through Unity's object-to-bool test.
        sb.AppendLine("next: " + string.Join(" ", Board.preBlockBuffer.blocks.Where(b => b).Select(b => b.blockValue)));
        sb.AppendLine("score " + Board.curScore.text + "  best " + Board.bestScoreText.text + "  best block " + Board.bestScoreBlkVal.sprite?.name
            + "  gems " + Controller.gemsNumText.text);
        sb.AppendLine("energy " + Board.enegyBar.enegyNum + "/" + Board.enegyBar.enegyMax + "  remove " + Board.btnRandDel.delCounts
            + " (" + Board.btnRandDel.btnText.text + ")");
        // The first active countdown text is shown, and when none is active the poles are reported
        // as charged.
        Text countdown = Pole.TextPoles.FirstOrDefault(t => t.gameObject.activeSelf);
        sb.AppendLine("poles " + Pole.Poles.Count(p => p.activeSelf) + "/" + Pole.Poles.Count + (countdown != null ? " charging " + countdown.text + "s" : " charged")
            + (Board.SelBoard.activeSelf ? "  selectors " + Engine.Objects.Count(o => o.activeInHierarchy && o.GetComponent<SelBlock>() != null) : ""));
        // The sky index is -1 when the camera colour matches none of skyColors.
        sb.AppendLine("mode " + Board.GMode + "  sky " + Board.skyColors.IndexOf(Camera.main.backgroundColor) + "  sound " + (Board.isSoundPlay ? "on" : "off")
            + "  exchange " + (Badge.activeSelf ? "unlocked" : "locked"));
        // A shown resume button means paused, and a game-over button moved left of x=6 means the
        // game has ended.
        sb.AppendLine((Board.canClick ? "clicks taken" : "clicks not taken") + (Board.btnResume.activeSelf ? "  paused" : "")
            + (Board.btnGameOver.transform.localPosition.x < 6 ? "  GAME OVER" : "") + (Controller.dlgIAP.activeSelf ? "  IAP dialog open" : ""));
        if (HelpUp)
        {
            sb.AppendLine("help board:");
            Grids(sb, Help.blockGrids, Help.hNum);
            // The finger counts as on a grid when it lies within 0.01 of that grid's position
            // shifted by (0.25,-0.36).
            BlockGrid finger = Help.blockGrids.FirstOrDefault(g => Vector3.Distance(g.transform.position + new Vector3(0.25f, -0.36f, 0), Help.helpFinger.transform.position) < 0.01f);
            sb.AppendLine("help next: " + string.Join(" ", Help.preBlockBuffer.blocks.Where(b => b).Select(b => b.blockValue))
                + (Help.helpFinger.activeSelf && finger != null ? "  finger on " + finger.gridIdx : "")
                + (Help.areaMask.activeSelf ? "  mask shown, play button" : ""));
        }
        // Spawned bullets are found by their clone name.
        foreach (GameObject bullet in Engine.Objects.Where(o => o.name == "Bullet(Clone)"))
            sb.AppendLine("bullet at " + bullet.transform.position);
        // Only active score numbers print their text.
        foreach (DNS_Prefab_1 n in Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<DNS_Prefab_1>()).Where(n => n != null))
            sb.AppendLine("floating " + n.ui_Text.text);
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// Makes a block buffer under parent, with its preview point at height y, a numberMax of 5, the
    /// grid counts 3, 4 and 5, and silent clips.
    /// </summary>
    static BlockBuffer BuildBuffer(SceneBuilder s, Transform parent, float y, GameObject block, GameObject sound)
    {
        BlockBuffer buffer = s.Add<BlockBuffer>("BlockBuffer", parent);
        buffer.prePosTrans = s.Obj("PrePos", buffer.transform, new Vector3(0, y, 0)).transform;
        buffer.blockPreb = block;
        buffer.numberMax = 5;
        buffer.preBlockGridsNum = new List<int> { 3, 4, 5 };
        // One chained assignment gives all four clips the same silent clip.
        buffer.blockAppear = buffer.blockFly = buffer.blockMove = buffer.blockOnGrid = s.Silence;
        buffer.SoundPlayer = sound;
        return buffer;
    }
}
