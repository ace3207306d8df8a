/*
 * Turns a loaded level description into fixed 9x9 grids of tiles, back tiles, figures and
 * obstacles. It also collects lists of wreaths, yetis, bird toys and DownItems, which the board
 * setup reads. Read walks every cell once, decides the main tile through a fixed chain of
 * overrides, and hands bird and DownItem tiles to helpers that also record their positions. After
 * the grid, Read fills the bag flags, the task and the DownItem generation settings from the same
 * level.
 */
using System.Collections.Generic;
using BirdsMatch.Assets.Scripts.Source;

public class LevelFieldData
{
    public ItemType[,] MainField;
    public ItemType[,] BackField;
    public FigureType[,] FiguresField;
    public List<DownItemData> DownItemData;
    public bool[,] Package;
	public int[,] UpperStaticField;
	public bool[,] Oil;
    public int[,] Echinus;
    public int[,] BlockLevels;
    public int[,] Boxes;
	public List<ItemCoords> WreathItems;
    public List<LevelYetiData> Yetis;
    public List<LevelBirdToyData> BirdToys; 
    public ItemType BossColor;
	public int Columns;
	public int Rows;
    public List<BirdToyGenerator> BirdGenerators;
    public List<ElfGenerator> ElfGenerators;
    public List<YetiGenerator> YetiGenerators;
	public float[] Chances; //B,G,O,P,R,Y
	public TaskData Task;
	public LevelTutorialData Tutorials;
	public float dX;
	public float dY;
    public bool[] Bags;
    public DownItemGenerationData DownItemGeneration;

    public LevelFieldData()
    {
        // All grids are 9x9 whatever Columns and Rows later say, so a level larger than 9 in
        // either direction cannot be stored.
        MainField = new ItemType[9, 9];
        BackField = new ItemType[9, 9];
        Package = new bool[9, 9];
		UpperStaticField = new int [9, 9];
        BlockLevels = new int[9, 9];
		Oil = new bool[9, 9];
        Echinus = new int[9, 9];
        Boxes = new int[9, 9];
        Columns = 9;
        Rows = 9;
        Task = new TaskData();
        Chances = new float[Constants.COLORS_COUNT];
		WreathItems = new List<ItemCoords>();
        Yetis = new List<LevelYetiData>();
        BirdToys = new List<LevelBirdToyData>();
        Tutorials = new LevelTutorialData();
        FiguresField = new FigureType[9, 9];
		BirdGenerators = new List<BirdToyGenerator>();
        ElfGenerators = new List<ElfGenerator>();
        YetiGenerators = new List<YetiGenerator>();
        Bags = new bool[9];
        DownItemGeneration = new DownItemGenerationData();
        DownItemData = new List<DownItemData>();
    }

	/// <summary>
	/// Overwrites Columns, Rows, the chances and the grid cells, but appends to the coordinate
	/// lists. Calling Read twice on one instance therefore duplicates wreaths, yetis, bird toys and
	/// DownItems.
	/// </summary>
	public void Read(LevelLoading.Level level)
	{
        Columns = level.cols;
        Rows = level.rows;
        Chances[0] = level.factor.blue;
        Chances[1] = level.factor.green;
        Chances[2] = level.factor.orange;
        Chances[3] = level.factor.purple;
        Chances[4] = level.factor.red;
        Chances[5] = level.factor.yellow;
		// The generator lists are replaced by the level's own list objects, not copies, so changes
		// made through either reference are seen by both.
		BirdGenerators = level.BirdToyGenerators;
        ElfGenerators = level.ElfGenerators;
        YetiGenerators = level.YetiGenerators;
        int backTileCount = 0;
        // The loader's cell [i, j] is stored at [j, i] in every grid, and coordinates are built as
        // (j, i). For example, level.items[1, 4] lands in MainField[4, 1].
        for (int i = 0; i < level.items.GetLength(0); i++)
        {
            for (int j = 0; j < level.items.GetLength(1); j++)
            {
                // Each visited cell, including holes, starts as a Simple figure unless a supertile
                // overrides it below.
                FiguresField[j, i] = FigureType.Simple;
                if (level.items[i, j] == null)
                {
                    MainField[j, i] = ItemType.Hole;
                }
                else
                {
                    // Names not listed here, including bird and DownItem names handled by the
                    // helpers below, leave the cell unchanged in this step.
                    switch (level.items[i, j].tile)
                    {
                        case "orange": MainField[j, i] = ItemType.OrangeTile; break;
                        case "red": MainField[j, i] = ItemType.RedTile; break;
                        case "green": MainField[j, i] = ItemType.GreenTile; break;
                        case "blue": MainField[j, i] = ItemType.BlueTile; break;
                        case "purple": MainField[j, i] = ItemType.PurpleTile; break;
                        case "yellow": MainField[j, i] = ItemType.YellowTile; break;
                        case "diamond": MainField[j, i] = ItemType.Diamond; break;
                        case "elf": MainField[j, i] = ItemType.Elf; break;
                    }

					if (!string.IsNullOrEmpty(level.items[i, j].supertile))
					{
					    switch (level.items[i, j].supertile)
					    {
					        case "hotizontal": FiguresField[j, i] = FigureType.LongHorizontal; break;
					        case "vertical": FiguresField[j, i] = FigureType.LongVertical; break;
					        case "double": FiguresField[j, i] = FigureType.Cross; break;
					        case "color": FiguresField[j, i] = FigureType.SuperLong; break;
                        }
                    }

                    // The helpers run after the plain switch and overwrite MainField only for
                    // their own tile names.
                    AddBird(i, j, level);
                    AddDownItems(i, j, level);

                    if (level.items[i, j].wreath)
					{
						WreathItems.Add(new ItemCoords(j, i));
					}
                    if (level.items[i, j].box > 0)
                    {
                        Boxes[j, i] = level.items[i, j].box;
                    }

					if (level.items[i, j].tape > 0)
					{
                        UpperStaticField[j, i] = level.items[i, j].tape;
					}

					// Ice level 2 sets BackTile2 and counts once; ice level 1 sets BackTile1 and
					// counts twice. Any other positive value counts once and sets no back tile.
					if (level.items[i, j].ice > 0)
					{
						++backTileCount;
						if (level.items[i, j].ice == 2)
						{
							BackField[j, i] = ItemType.BackTile2;
						}
						else if (level.items[i, j].ice == 1)
						{
							BackField[j, i] = ItemType.BackTile1; 
							++backTileCount;
						}
					}

					// These overrides run in a fixed order and the last match wins: a missing tile
					// becomes RandomFish, blank then makes it Empty, and lair finally makes it
					// YetiHome. A cell with no tile, blank set and lair set ends as YetiHome.
					if (string.IsNullOrEmpty(level.items[i, j].tile))
					{
						MainField[j, i] = ItemType.RandomFish;
					}
					
					if (level.items[i, j].blank)
					{
						MainField[j, i] = ItemType.Empty;
					}
				    
                    if (level.items[i, j].yeti > 0)
                    {
                        Yetis.Add(new LevelYetiData { Type = level.items[i,j].yeti, I = j, J = i});
                    }
				    
                    if (level.items[i, j].lair)
				    {
                        MainField[j, i] = ItemType.YetiHome;
				    }
				}
            }
        }
        // These readers run after the grid loop, so OnFieldDownItems already holds the count made
        // by AddDownItems when DownItemGeneration.Read runs.
        ReadBags(level);

        Task.Read(level);
	    DownItemGeneration.Read(level);
	}

    /// <summary>
    /// A "bird_&lt;colour&gt;" tile becomes the plain tile of that colour and adds a toy record
    /// with that tile type. Other names leave MainField untouched.
    /// </summary>
    private void AddBird(int i, int j, LevelLoading.Level level)
    {
        string tile = level.items[i, j].tile;
        bool isBird = true;
        switch (tile)
        {
            case "bird_blue": MainField[j, i] = ItemType.BlueTile; break;
            case "bird_green": MainField[j, i] = ItemType.GreenTile; break;
            case "bird_orange": MainField[j, i] = ItemType.OrangeTile; break;
            case "bird_purple": MainField[j, i] = ItemType.PurpleTile; break;
            case "bird_red": MainField[j, i] = ItemType.RedTile; break;
            case "bird_yellow": MainField[j, i] = ItemType.YellowTile; break;
            default: isBird = false; break;
        }

        if (isBird)
        {
            LevelBirdToyData toy = new LevelBirdToyData();
            toy.Coords.I = j;
            toy.Coords.J = i;
            toy.TileType = MainField[j, i];
            BirdToys.Add(toy);
        }
    }
    /// <summary>
    /// Each sock, cap or candy tile marks the cell as DownItem, bumps the on-field count and
    /// records the cell with its display kind. Other names add nothing.
    /// </summary>
    private void AddDownItems(int i, int j, LevelLoading.Level level)
    {
        string tile = level.items[i, j].tile;
        DownItemData downItem = null;
        switch (tile)
        {
            case "sock":
                MainField[j, i] = ItemType.DownItem;
                DownItemGeneration.OnFieldDownItems++;
                downItem = new DownItemData();
                downItem.Coords = new ItemCoords(j, i);
                downItem.DisplayType = DownItem.DisplayType.Sock;
                break;
            case "cap":
                MainField[j, i] = ItemType.DownItem;
                DownItemGeneration.OnFieldDownItems++;
                downItem = new DownItemData();
                downItem.Coords = new ItemCoords(j, i);
                downItem.DisplayType = DownItem.DisplayType.Cap;
                break;
            case "candy":
                MainField[j, i] = ItemType.DownItem;
                DownItemGeneration.OnFieldDownItems++;
                downItem = new DownItemData();
                downItem.Coords = new ItemCoords(j, i);
                downItem.DisplayType = DownItem.DisplayType.Candy;
                break;
        }
        if (downItem != null)
        {
            DownItemData.Add(downItem);
        }
    }
    /// <summary>
    /// Bags has 9 slots, so targetOutputs longer than 9 would throw here.
    /// </summary>
    private void ReadBags(LevelLoading.Level input)
    {
        for (int i = 0; i < input.targetOutputs.Length; i++)
        {
            Bags[i] = input.targetOutputs[i];
        }
    }
}
