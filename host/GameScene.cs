// The "game" scene, made in code because scenes are not written: the objects and the editor-wired
// fields that the scene file would hold. Art, audio and UI parts are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the game scene's object tree in code and links its controllers to one another as the
/// scene's saved references would. Build creates an inactive root and a separate, inactive Prefabs
/// holder, then makes each part through Part or Add, which record every component they add in the
/// shared Parts list. BuildGenerator lays out the board under the field generator, and Step turns
/// one TutorialSteps entry into a tutorial step with a baked mask. After all wiring, each recorded
/// component goes through StandIn.FillPlaceholders, and only then is the root switched on.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Filled by Add during one Build and read once at its end. It is static, so it outlives a
    /// build and has to be cleared before the next one.
    /// </summary>
    private static readonly List<Component> Parts = new List<Component>();

    // The steps of each field tutorial, in FieldTutorialType order, as the level set's tutorial data
    // has them: the tip, the cells left visible (x,y,w,h; "-" none, "bonus" for a step shown over
    // the booster bar) and the hint cells.
    private static readonly string[][] TutorialSteps =
    {
        new string[0],
        new[] { "tutorial1_text1 2,3,3,2 4,3 4,4" },
        new[] { "tutorial2_text1 1,3,4,2 3,3 3,4", "tutorial2_text2 2,1,2,1" },
        new[] { "tutorial3_text1 -", "tutorial3_text2 bonus", "tutorial3_text3 -", "tutorial3_text4 -", "tutorial3_text5 bonus", "tutorial3_text6 -" },
        new[] { "tutorial4_text1 -" },
        new[] { "tutorial5_text1 2,4,3,2 4,4 4,5" },
        new[] { "tutorial6_text1 2,2,3,3 4,3 4,4" },
        new[] { "tutorial7_text1 1,2,3,2 3,3 3,4" },
        new[] { "tutorial8_text1 1,2,4,4 3,4 3,5" },
        new[] { "tutorial9_text1 1,3,6,3 4,4 4,5" },
    };

    /// <summary>
    /// Makes the board (field, generator with its piece prefabs, pools, particles, sounds), the goals
    /// panel, the booster bar, the tutorials, the field GUI, the post-level helper and the lives and
    /// coins panels, wired as in the editor. Prefabs sit under an inactive holder, as templates.
    /// Every object is built inactive and switched on at the end, as a scene load wakes its objects.
    /// </summary>
    public static void Build()
    {
        // Without this, loading the scene a second time would pass the previous build's components
        // to FillPlaceholders again.
        Parts.Clear();
        GameObject root = new GameObject("Game");
        // Components added to an inactive object get no Awake or OnEnable until it is activated,
        // so wiring can finish before any controller runs.
        root.SetActive(false);
        Transform prefabs = new GameObject("Prefabs").transform;
        // The holder is not under the root and is never activated, so the templates under it stay
        // dormant.
        prefabs.gameObject.SetActive(false);
        Part<Camera>(root.transform, "Main Camera");

        FieldController field = Part<FieldController>(root.transform, "FieldController");
        TaskController task = Part<TaskController>(root.transform, "TaskController");
        BonusesController bonuses = Part<BonusesController>(root.transform, "BonusesController");
        FieldTutorialsContoller tutorials = Part<FieldTutorialsContoller>(root.transform, "FieldTutorials");
        PostLevelWindowHelper post = Part<PostLevelWindowHelper>(root.transform, "PostLevelWindowHelper");

        FieldGenerator generator = Part<FieldGenerator>(root.transform, "FieldGenerator");
        field.FieldGenerator = generator;
        field.TaskController = task;
        field.BonusesController = bonuses;
        field.TutorialsController = tutorials;
        field.PoolController = Part<TilePoolController>(root.transform, "TilePool");
        field.PoolController.PoolParent = field.PoolController.transform;
        // The tile template is a Fish piece, and Piece has already given it this field controller.
        field.PoolController.TilePrefab = Piece<Fish>(prefabs, "Tile", field).gameObject;
        field.EffectsController = Part<EffectsPoolController>(root.transform, "EffectsPool");
        field.EffectsController.PoolParent = field.EffectsController.transform;
        EffectItemData fireball = new EffectItemData();
        fireball.Type = EffectType.Fireball;
        fireball.Prefab = Part<FireballEffect>(prefabs, "Fireball");
        field.EffectsController.Effects = new[] { fireball };
        field.ParticlesController = Particles(root.transform);
        field.SoundController = Part<FieldSoundController>(root.transform, "FieldSounds");
        List<FieldSoundControllerItemData> sounds = new List<FieldSoundControllerItemData>();
        // One child AudioSource per SoundType value, named after that value, so Sounds has one
        // entry per enum member in enum order.
        foreach (SoundType type in Enum.GetValues(typeof(SoundType)))
        {
            FieldSoundControllerItemData sound = new FieldSoundControllerItemData();
            sound.SoundType = type;
            sound.AudioSource = Part<AudioSource>(field.SoundController.transform, type.ToString());
            sounds.Add(sound);
        }
        field.SoundController.Sounds = sounds.ToArray();
        // This must come before the next line and before the task particles and dragon flames are
        // placed, because FieldParent and FieldTaskParticlesParent are created inside it.
        BuildGenerator(generator, field, prefabs);
        field.ParticlesController.MainFieldParent = generator.FieldParent;

        task.FieldController = field;
        task.PostLevelHelper = post;
        // Objects gives inactive children Star0, Star1 and Star2.
        task.StarsUpper = Objects(task.transform, "Star", 3, false);
        TaskPanelController panel = Part<TaskPanelController>(task.transform, "TaskPanel");
        // The panel's nodes field is set by name through reflection: four active children Node0 to
        // Node3, each given a TaskPanelNode.
        Preloader.Set(panel, "nodes", Array.ConvertAll(Objects(panel.transform, "Node", 4, true), node => Add<TaskPanelNode>(node)));
        Preloader.Set(task, "_taskPanel", panel);
        task.Emmiter = Part<EndMovesEmmiter>(task.transform, "EndMovesEmmiter");
        task.Emmiter.TaskController = task;
        task.Emmiter.StarPrefab = Part<MoveParticle>(prefabs, "Star").gameObject;
        // The emission point sits 400 units above the emitter and the target 200 units below it.
        task.Emmiter.EmmisionPoint = Preloader.Node(task.Emmiter.transform, "EmmisionPoint", 0f, 400f);
        task.Emmiter.TargetPoint = Preloader.Node(task.Emmiter.transform, "TargetPoint", 0f, -200f);
        // This is parented under the board's task particles node, not under the task controller.
        task.ParticlesController = Part<TaskParticlesController>(generator.FieldTaskParticlesParent, "TaskParticles");
        TaskParticlesPoolController taskPool = Part<TaskParticlesPoolController>(task.ParticlesController.transform, "Pool");
        task.ParticlesController.PoolController = taskPool;
        taskPool.PoolParent = taskPool.transform;
        taskPool.ParticlePrefab = Part<TaskParticle>(prefabs, "TaskParticle").gameObject;
        TaskParticlePoints points = Part<TaskParticlePoints>(prefabs, "TaskParticlePoints");
        // Four active children Number0 to Number3 each get a tk2dSprite, in that order.
        points.Numbers = Array.ConvertAll(Objects(points.transform, "Number", 4, true), number => Add<tk2dSprite>(number));
        taskPool.ParticlePointsPrefab = points.gameObject;
        post.TaskController = task;

        bonuses.FieldController = field;
        bonuses.TutorialController = tutorials;
        bonuses.Tail = Part<Tail>(bonuses.transform, "Tail");
        bonuses.Tail.FieldController = field;
        bonuses.MagicWand = Part<MagicWand>(bonuses.transform, "MagicWand");
        bonuses.MagicWand.FieldController = field;
        bonuses.Hand = Part<Hand>(bonuses.transform, "Hand");
        bonuses.Hand.FieldController = field;
        bonuses.Dragon = Part<Dragon>(bonuses.transform, "Dragon");
        bonuses.Dragon.FieldController = field;
        // Ten inactive children, Progress0 to Progress9.
        bonuses.Dragon.ProgressParts = Objects(bonuses.Dragon.transform, "Progress", 10, false);
        // The boosters' effects stay hidden until used; the lightning's clip strikes a piece on
        // each frame, and the dragon's flames fly onto the board.
        bonuses.Tail.gameObject.SetActive(false);
        bonuses.MagicWand.gameObject.SetActive(false);
        bonuses.MagicWand.SpriteAnimator = Part<tk2dSpriteAnimator>(bonuses.MagicWand.transform, "Lightning");
        // Enumerable.Range(0, n) yields 0 to n-1, so with a clip of 8 frames EventFrames would be
        // 0 through 7.
        bonuses.MagicWand.SpriteAnimator.EventFrames = Enumerable.Range(0, tk2dSpriteAnimator.ClipFrames).ToArray();
        bonuses.Hand.gameObject.SetActive(false);
        // The field controller owns the tornado, but it sits under the bonuses object and starts
        // hidden like the other booster effects.
        field.Tornado = Part<Tornado>(bonuses.transform, "Tornado");
        field.Tornado.gameObject.SetActive(false);
        // Five inactive flames; each targets the board's FieldParent, so they land in board space.
        bonuses.Dragon.Particles = Array.ConvertAll(Objects(bonuses.Dragon.transform, "Flame", 5, false), flame => Add<DragonParticle>(flame));
        foreach (DragonParticle particle in bonuses.Dragon.Particles)
        {
            particle.TargetParent = generator.FieldParent;
        }
        bonuses.TailAvailableText = AvailableText(bonuses.transform, "TailAvailableText");
        bonuses.MagicWandAvailableText = AvailableText(bonuses.transform, "MagicWandAvailableText");
        bonuses.TornadoAvailableText = AvailableText(bonuses.transform, "TornadoAvailableText");
        bonuses.HandAvailableText = AvailableText(bonuses.transform, "HandAvailableText");

        // The tutorials' private field _fc is set through reflection.
        Preloader.Set(tutorials, "_fc", field);
        tutorials.BonusesController = bonuses;
        tutorials.YourselfGroup = Objects(tutorials.transform, "YourselfGroup", 1, false)[0];
        // One active Tutorial child per FieldTutorialType value, indexed by the enum's numeric
        // order. The loop below walks TutorialSteps, so TutorialSteps must not have more rows than
        // the enum has values.
        tutorials.Tutorials = Array.ConvertAll(Objects(tutorials.transform, "Tutorial", Enum.GetValues(typeof(FieldTutorialType)).Length, true),
            tutorial => Add<FieldTutorial>(tutorial));
        tutorials.YourselfText = Part<TextMeshController>(tutorials.YourselfGroup.transform, "YourselfText");
        for (int type = 0; type < TutorialSteps.Length; type++)
        {
            tutorials.Tutorials[type].PostMessage = LangElement.TutorialEnd;
            // ConvertAll runs the lambda at once, so the captured loop variable still holds this
            // pass's index.
            tutorials.Tutorials[type].Steps = Array.ConvertAll(TutorialSteps[type], step => Step(tutorials.Tutorials[type].transform, step));
        }

        FieldGUIController gui = Part<FieldGUIController>(root.transform, "FieldGUI");
        gui.WindowHelper = post;
        gui.WindowsPanels = Objects(gui.transform, "WindowsPanel", 1, false);
        LivesPanelController lives = Part<LivesPanelController>(root.transform, "LivesPanel");
        lives.TaskController = task;
        // Five inactive children, Bubble0 to Bubble4.
        lives.Bubbles = Objects(lives.transform, "Bubble", 5, false);
        Part<CoinsPanelController>(root.transform, "CoinsPanel").TaskController = task;

        // This runs after every explicit assignment above, in the order the components were added.
        foreach (Component part in Parts)
        {
            StandIn.FillPlaceholders(part);
        }
        // Activating the root wakes everything under it; the Prefabs holder stays inactive.
        root.SetActive(true);
    }

    /// <summary>
    /// The board's parents, the 9x9 background cells and outlines (indexed [row][column]), the bags
    /// row under the last row, and one prefab for each kind of piece.
    /// </summary>
    private static void BuildGenerator(FieldGenerator generator, FieldController field, Transform prefabs)
    {
        Transform board = generator.transform;
        generator.FieldController = field;
        generator.PoolController = field.PoolController;
        // Both parents sit at the generator's origin.
        generator.FieldParent = Preloader.Node(board, "Field", 0f, 0f);
        generator.FieldTaskParticlesParent = Preloader.Node(board, "FieldTaskParticles", 0f, 0f);
        // What lies on the board's cells moves with the board when a smaller level is centred.
        generator.FieldBackgroundParent = Preloader.Node(generator.FieldParent, "FieldBackground", 0f, 0f);
        Transform background = Preloader.Node(generator.FieldParent, "Background", 0f, 0f);
        Transform outlines = Preloader.Node(generator.FieldParent, "Outlines", 0f, 0f);
        // The outer index j is the row and i the column, and ItemCoords takes (column, row). Cell
        // names join the two: row 3, column 5 gives Cell3_5.
        generator.BackgroundLines = new BackgroundCellLine[9];
        generator.Outlines = new OutlineLine[9];
        for (int j = 0; j < 9; j++)
        {
            generator.BackgroundLines[j] = new BackgroundCellLine();
            generator.BackgroundLines[j].Item = Objects(background, "Cell" + j + "_", 9, true);
            generator.Outlines[j] = new OutlineLine();
            generator.Outlines[j].Item = new FieldOutlineController[9];
            for (int i = 0; i < 9; i++)
            {
                // The cell and outline for one coordinate use the same GetLocalPosition result, so
                // they line up.
                generator.BackgroundLines[j].Item[i].transform.localPosition = BaseItem.GetLocalPosition(new ItemCoords(i, j));
                FieldOutlineController outline = Part<FieldOutlineController>(outlines, "Outline" + j + "_" + i);
                outline.transform.localPosition = BaseItem.GetLocalPosition(new ItemCoords(i, j));
                // Each of the eight sides and corners is an inactive child, e.g. Top0, with a
                // tk2dSlicedSprite.
                outline.Top = Line(outline, "Top");
                outline.TopRight = Line(outline, "TopRight");
                outline.Right = Line(outline, "Right");
                outline.BottomRight = Line(outline, "BottomRight");
                outline.Bottom = Line(outline, "Bottom");
                outline.BottomLeft = Line(outline, "BottomLeft");
                outline.Left = Line(outline, "Left");
                outline.TopLeft = Line(outline, "TopLeft");
                generator.Outlines[j].Item[i] = outline;
            }
        }

        // The bags are under FieldParent, so they move with the board.
        generator.BagsParent = Preloader.Node(generator.FieldParent, "Bags", 0f, 0f).gameObject;
        generator.BagsLine = new BackgroundCellLine();
        generator.BagsLine.Item = Objects(generator.BagsParent.transform, "Bag", 9, false);
        for (int i = 0; i < 9; i++)
        {
            // Row index 9 is one past the last board row, 8, so the bags sit just under the board.
            generator.BagsLine.Item[i].transform.localPosition = BaseItem.GetLocalPosition(new ItemCoords(i, 9));
        }

        generator.HolePrefab = Piece<Hole>(prefabs, "Hole", field).gameObject;
        generator.BootPrefab = Piece<DownItem>(prefabs, "Boot", field).gameObject;
        generator.JarPrefab = Piece<Jar>(prefabs, "Jar", field).gameObject;
        generator.StonePrefab = Piece<Stone>(prefabs, "Stone", field).gameObject;
        generator.BossPrefab = Piece<Boss>(prefabs, "Boss", field).gameObject;
        generator.ElfPrefab = Piece<Elf>(prefabs, "Elf", field).gameObject;
        generator.SpiritPrefab = Piece<Spirit>(prefabs, "Spirit", field).gameObject;
        generator.BoxPrefab = Piece<Box>(prefabs, "Box", field).gameObject;
        // The yeti is kept as a component so the home's YetiPrefab refers to this same template.
        Yeti yeti = Piece<Yeti>(prefabs, "Yeti", field);
        generator.YetiPrefab = yeti.gameObject;
        YetiHome home = Piece<YetiHome>(prefabs, "YetiHome", field);
        home.YetiPrefab = yeti;
        generator.YetiHomePrefab = home.gameObject;
        // The wreath is built with Part, not Piece, so no MyFieldController is assigned here.
        Wreath wreath = Part<Wreath>(prefabs, "Wreath");
        // Four parts, each a child Part0 to Part3 with its own tk2dSpriteAnimator.
        wreath.Items = new WreathItemData[4];
        for (int part = 0; part < 4; part++)
        {
            wreath.Items[part] = new WreathItemData();
            wreath.Items[part].Animator = Part<tk2dSpriteAnimator>(wreath.transform, "Part" + part);
        }
        generator.WreathPrefab = wreath.gameObject;
    }

    /// <summary>
    /// A tutorial step: a hidden root with its text and its mask, whose mesh is baked around the
    /// visible cells as the editor bakes it.
    /// </summary>
    private static TutorialStepObject Step(Transform tutorial, string data)
    {
        // For "tutorial2_text1 1,3,4,2 3,3 3,4", parts[0] is the tip, parts[1] is the visible
        // rectangle, and the rest are hint cells (3,3) and (3,4). "tutorial2_text2 2,1,2,1" has no
        // hint cells, so the loop below adds none.
        string[] parts = data.Split(' ');
        TutorialStepObject step = new TutorialStepObject();
        // Objects appends 0, so the root of "tutorial1_text1" is named tutorial1_text10; it starts
        // inactive.
        step.Root = Objects(tutorial, parts[0], 1, false)[0];
        step.TextMesh = Part<TextMeshController>(step.Root.transform, "Text");
        // Enum.Parse throws if the tip text is not a LangElement member name.
        step.Tip = (LangElement)Enum.Parse(typeof(LangElement), parts[0]);
        // Both "bonus" and "-" have no comma, so neither yields a visible rectangle below.
        step.IsBonusSelect = parts[1] == "bonus";
        step.HintCoords = new List<ItemCoords>();
        for (int n = 2; n < parts.Length; n++)
        {
            string[] cell = parts[n].Split(',');
            step.HintCoords.Add(new ItemCoords(int.Parse(cell[0]), int.Parse(cell[1])));
        }

        TutorialMaskGenerator mask = Part<TutorialMaskGenerator>(step.Root.transform, "Mask");
        mask.gameObject.AddComponent<MeshFilter>();
        mask.gameObject.AddComponent<MeshRenderer>();
        // "2,3,3,2" becomes x 2, y 3, width 3, height 2.
        float[] rect = parts[1].Contains(",") ? Array.ConvertAll(parts[1].Split(','), float.Parse) : null;
        // IgnoreRects is set through reflection; with no rectangle it gets an empty array, not
        // null.
        Preloader.Set(mask, "IgnoreRects", rect == null ? new Rect[0] : new[] { new Rect(rect[0], rect[1], rect[2], rect[3]) });
        // The mesh filter and renderer are added before the mesh is generated.
        mask.GenerateMesh(true);
        return step;
    }

    private static FieldParticlesController Particles(Transform parent)
    {
        FieldParticlesController particles = Part<FieldParticlesController>(parent, "FieldParticles");
        // Each group is made of active children named with a numeric suffix: five Jar1 systems,
        // three per aquarium and four for the conch.
        particles.Jar1 = Systems(particles.transform, "Jar1", 5);
        particles.Aquarium1 = Systems(particles.transform, "Aquarium1", 3);
        particles.Aquarium2 = Systems(particles.transform, "Aquarium2", 3);
        particles.Conch = Systems(particles.transform, "Conch", 4);
        // Six colors at their default value, all channels zero.
        Preloader.Set(particles, "stoneColors", new Color[6]);
        return particles;
    }

    private static ParticleSystem[] Systems(Transform parent, string name, int count)
    {
        // Each of the count active children, name0 onward, gets a ParticleSystem.
        return Array.ConvertAll(Objects(parent, name, count, true), system => Add<ParticleSystem>(system));
    }

    /// <summary>
    /// A piece prefab; its field controller is set before the placeholders are filled.
    /// </summary>
    private static T Piece<T>(Transform prefabs, string name, FieldController field) where T : BaseItem
    {
        // The piece is added through Part, so it is in Parts and its field is set before the final
        // fill loop reaches it.
        T piece = Part<T>(prefabs, name);
        piece.MyFieldController = field;
        return piece;
    }

    /// <summary>
    /// An outline side or corner: hidden until the generator draws it.
    /// </summary>
    private static GameObject Line(FieldOutlineController outline, string name)
    {
        // One inactive child named with a trailing 0, e.g. Right0.
        GameObject line = Objects(outline.transform, name, 1, false)[0];
        Add<tk2dSlicedSprite>(line);
        return line;
    }

    /// <summary>
    /// A booster's "available from level" text, localized by its GUILocalizedText.
    /// </summary>
    private static TextMeshController AvailableText(Transform parent, string name)
    {
        TextMeshController text = Part<TextMeshController>(parent, name);
        // Components added straight through AddComponent, like this GUILocalizedText and the
        // mask's MeshFilter and MeshRenderer, bypass Add and so are not in Parts.
        text.gameObject.AddComponent<GUILocalizedText>().Element = LangElement.GameFieldBonusDisabledLabel;
        return text;
    }

    private static T Part<T>(Transform parent, string name) where T : Component
    {
        // The child sits at the parent's origin and its component is recorded through Add.
        return Add<T>(Preloader.Node(parent, name, 0f, 0f).gameObject);
    }

    private static T Add<T>(GameObject go) where T : Component
    {
        // Every component recorded here is passed to FillPlaceholders at the end of Build.
        T part = go.AddComponent<T>();
        Parts.Add(part);
        return part;
    }

    /// <summary>
    /// Children are named name0 to name(count-1) and get no component here, so nothing is recorded
    /// in Parts. A count of zero returns an empty array.
    /// </summary>
    private static GameObject[] Objects(Transform parent, string name, int count, bool active)
    {
        GameObject[] objects = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            objects[i] = Preloader.Node(parent, name + i, 0f, 0f).gameObject;
            objects[i].SetActive(active);
        }
        return objects;
    }
}
