/*
 * Builds the level's playfield from the current level data and keeps the weighted color tables
 * used afterwards to refill it. GenerateNormalField loads the level, centres FieldParent and turns
 * the color chances into ranges. It replaces random cells and breaks ready-made runs of three in
 * the data, then walks every cell to create pooled or instantiated items, back jars, super types,
 * boxes and outline edges. Bird toys, yetis and wreaths follow from their own lists, then bags and
 * the down-item ranges. GetRandomizedItem, GetAvailableFishColors and
 * GetRandomizedDownItemDisplayType read tables set here, so GenerateField must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class FieldGenerator : MonoBehaviour
{
	#region Private fields

	BaseItem[,] _mainField = null;
	BaseItem[,] _backField = null;

	/// <summary>
	/// Weighted color table: index i holds the range from _rangesMin to _rangesMax, as wide as
	/// _chances[i], or -1 in both when that color cannot appear; _maxRange is the sum of the
	/// positive chances.
	/// </summary>
	float[] _rangesMax;
	float[] _rangesMin;
	float _maxRange;
	float[] _chances;

	/// <summary>
	/// Same layout as the color table, for the down-item display types Sock, Cap and Candy at
	/// indices 0, 1 and 2.
	/// </summary>
	float[] _downChances;
	float _maxDownRange;
	float[] _downRangesMax;
	float[] _downRangesMin;

	#endregion

	#region Public fields

	public Transform FieldParent;
	public Transform FieldBackgroundParent;
	public Transform FieldTaskParticlesParent;
	public TilePoolController PoolController;
	public FieldController FieldController;
	/// <summary>
	/// Indexed as [j].Item[i] throughout this class, with j choosing the line and i the cell in it.
	/// </summary>
	public BackgroundCellLine[] BackgroundLines;
	public OutlineLine[] Outlines;
	public BackgroundCellLine BagsLine;
	public GameObject BagsParent;

	public GameObject HolePrefab;
	public GameObject BootPrefab;
	public GameObject JarPrefab;
	public GameObject StonePrefab;
	public GameObject BossPrefab;
	public GameObject WreathPrefab;
	public GameObject YetiPrefab;
	public GameObject YetiHomePrefab;
	public GameObject ElfPrefab;
	public GameObject SpiritPrefab;
	public GameObject BoxPrefab;

	#endregion
	#region ----------- public ----------



	/// <summary>
	/// Fills the two given grids with new items and returns the loaded level data with its offsets
	/// set.
	/// </summary>
	public LevelFieldData GenerateField (BaseItem[,] mainField, BaseItem[,] backField)
	{
		return GenerateNormalField (mainField, backField);
	}

	/// <summary>
	/// A cell with no piece in the level: a hole, or a cell past the level's columns and rows.
	/// </summary>
	bool IsEmpty (ItemType type)
	{
		return type == ItemType.None || type == ItemType.Hole;
	}

	/// <summary>
	/// The four edge tests share one rule: a cell ends its run along i (Line) or j (Column) when it
	/// sits on the border, 0 or 8, or its neighbour that way is empty; a tile at i = 3 with a hole
	/// at i = 2 is first in its line.
	/// </summary>
	bool IsFirstInLine (ItemType[,] mainField, int i, int j)
	{
		if (i == 0)
			return true;
		
		if (i - 1 >= 0 && IsEmpty (mainField [i - 1, j]))
			return true;
		
		return false;
	}

	bool IsLastInLine (ItemType[,] mainField, int i, int j)
	{
		if (i == 8)
			return true;
		
		if (i + 1 < Constants.FIELD_SIZE && IsEmpty (mainField [i + 1, j]))
			return true;
		
		return false;
	}

	bool IsFirstInColumn (ItemType[,] mainField, int i, int j)
	{
		if (j == 0)
			return true;
		
		if (j - 1 >= 0 && IsEmpty (mainField [i, j - 1]))
			return true;
		
		return false;
	}

	bool IsLastInColumn (ItemType[,] mainField, int i, int j)
	{
		if (j == 8)
			return true;
		
		if (j + 1 < Constants.FIELD_SIZE && IsEmpty (mainField [i, j + 1]))
			return true;
		
		return false;
	}

	LevelFieldData GenerateNormalField (BaseItem[,] mainField, BaseItem[,] backField)
	{
		LevelFieldData loadedField = AppController.GetInstance ().LoadCurrentLevel ();

		// Centres the level inside the fixed grid: a level two columns narrower than FIELD_SIZE
		// gives a dX of one CELL_SIZE, and the parent moves right by dX and down by dY.
		loadedField.dX = (Constants.FIELD_SIZE - loadedField.Columns) * Constants.CELL_SIZE / 2;
		loadedField.dY = (Constants.FIELD_SIZE - loadedField.Rows) * Constants.CELL_SIZE / 2;
		FieldParent.transform.localPosition += new Vector3 (loadedField.dX, -loadedField.dY, 0f);


		// Prefix sums over the chances: {0.5, 0, 0.3} give a range from 0 to 0.5 for index 0, none
		// for index 1 and 0.5 to 0.8 for index 2, with _maxRange 0.8. Chances may not be longer
		// than COLORS_COUNT, or the writes run past the arrays.
		_rangesMax = new float[Constants.COLORS_COUNT];
		_rangesMin = new float[Constants.COLORS_COUNT];
		_maxRange = 0f;
		_chances = loadedField.Chances;
		for (int i = 0; i < loadedField.Chances.Length; i++) {
			_rangesMax [i] = -1f;
			_rangesMin [i] = -1f;
			if (loadedField.Chances [i] > 0f) {
				_rangesMin [i] = _maxRange;
				_rangesMax [i] = _maxRange + loadedField.Chances [i];
				_maxRange = _rangesMax [i];
			}
		}

		// Both steps rewrite loadedField.MainField before any item is made, so the loop below sees
		// final colors: random cells are filled first, then runs of three are broken.
		RandomizeField (loadedField);
		BreakDefaultCombinations (loadedField);


		for (int i = 0; i < Constants.FIELD_SIZE; i++) {
			for (int j = 0; j < Constants.FIELD_SIZE; j++) {

				switch (loadedField.MainField [i, j]) {
				case ItemType.RedTile:
				case ItemType.GreenTile:
				case ItemType.BlueTile:
				case ItemType.YellowTile:
				case ItemType.PurpleTile:
				case ItemType.OrangeTile:
				case ItemType.Diamond:

					// Fish come from the pool; the parallel level arrays then add their overlays
					// to the same cell, each only when its entry is set or above zero.
					mainField [i, j] = PoolController.GetFreeItem ();
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, loadedField.MainField [i, j], FieldController);

					Fish fish = mainField [i, j] as Fish;

					if (loadedField.Package [i, j]) {
						fish.SetPackageState (true);
					}

					if (loadedField.UpperStaticField [i, j] > 0) {
						fish.SetAquariumState (loadedField.UpperStaticField [i, j]);
					}

					if (loadedField.Oil [i, j]) {
						fish.SetOilState (true);
					}

					if (loadedField.Echinus [i, j] > 0) {
						fish.SetEchinusState (loadedField.Echinus [i, j]);
					}

					break;

				case ItemType.Hole:

					mainField [i, j] = GenerateHole ();
					// Holes also hide the background cell beneath them.
					BackgroundLines [j].Item [i].SetActive (false);
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, ItemType.Hole, FieldController);

					break;

				case ItemType.DownItem:

					DownItem downItem = GenerateDownItem ();
					mainField [i, j] = downItem;
					// If several entries share these coordinates the last one wins; with none, the
					// item keeps the prefab's display type.
					foreach (DownItemData downItemData in loadedField.DownItemData) {
						if (downItemData.Coords.I == i && downItemData.Coords.J == j) {
							downItem.DisplayTypeSelf = downItemData.DisplayType;
						}
					}
					downItem.Init (new ItemCoords (i, j), FieldParent, ItemType.DownItem, FieldController);
				
					break;

				case ItemType.Stone:
				case ItemType.StoneRed:
				case ItemType.StoneGreen:
				case ItemType.StoneBlue:
				case ItemType.StoneYellow:
				case ItemType.StonePurple:
				case ItemType.StoneWhite:

					Stone stone = GenerateStone ();
					mainField [i, j] = stone;
					stone.ChangeLevel (loadedField.BlockLevels [i, j]);
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, loadedField.MainField [i, j], FieldController);
				
					break;

				case ItemType.Boss:
					
					Boss boss = GenerateBoss ();
					mainField [i, j] = boss;
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, ItemType.Boss, FieldController);

				
					break;

				case ItemType.YetiHome:
					YetiHome yetiHome = GenerateYetiHome ();
					mainField [i, j] = yetiHome;
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, ItemType.YetiHome, FieldController);
				
					break;

				case ItemType.Elf:

					Elf elf = GenerateElf ();
					mainField [i, j] = elf;
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, ItemType.Elf, FieldController);
					break;

				case ItemType.SpiritRed:
				case ItemType.SpiritGreen:
				case ItemType.SpiritBlue:
				case ItemType.SpiritYellow:
				case ItemType.SpiritPurple:
				case ItemType.SpiritColored:
				case ItemType.SpiritOrange:
				
					Spirit spirit = GenerateSpirit ();
					mainField [i, j] = spirit;
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, loadedField.MainField [i, j], FieldController);
				
					break;

				// No item is made here for these types: yetis are created from loadedField.Yetis
				// after the loop, and back tiles get nothing in the main grid.
				case ItemType.Yeti:

				
					break;

				case ItemType.BackTile1:
				case ItemType.BackTile2:


					break;
				}



				{
					// Jars go into the back grid under FieldBackgroundParent; both jar kinds are
					// initialised as BackTile1 and differ only in the flag passed to SetLevel.
					switch (loadedField.BackField [i, j]) {
					case ItemType.BackTile1:

						backField [i, j] = GenerateJar ();
						backField [i, j].Init (new ItemCoords (i, j), FieldBackgroundParent, ItemType.BackTile1, FieldController);
				
						(backField [i, j] as Jar).SetLevel (false);

				
						break;

					case ItemType.BackTile2:
						backField [i, j] = GenerateJar ();
						backField [i, j].Init (new ItemCoords (i, j), FieldBackgroundParent, ItemType.BackTile1, FieldController);
				
				
						(backField [i, j] as Jar).SetLevel (true);
				
						break;
					}
				}





				// Preset super types apply only to fish cells; other items with a figure entry are
				// left alone.
				if (loadedField.FiguresField [i, j] != FigureType.None && mainField [i, j] as Fish != null) {
				
					Fish fish = mainField [i, j] as Fish;
				 
					fish.ChangeSuperType (loadedField.FiguresField [i, j], false, null);

					fish.DamageCrossBomb ();
				}

				// The box is not stored in either grid; it takes the cell's current item and its
				// level from Boxes.
				if (loadedField.Boxes [i, j] > 0) {
					Box box = GenerateBox ();
					box.Init (new ItemCoords (i, j), FieldParent, ItemType.Box, FieldController);  
					box.AddItem (mainField [i, j]);
					box.SetLevel (loadedField.Boxes [i, j]);
				}

				// Outline edges are flags 8, 1, 2 and 4 for first along i, first along j, last
				// along i and last along j, so a lone tile between holes gets all four; empty
				// cells and lines beyond Outlines get none.
				if (IsEmpty (loadedField.MainField [i, j]) || j >= Outlines.Length)
					continue;
				
				if (IsFirstInLine (loadedField.MainField, i, j))
					Outlines [j].Item [i].AddLine (8);
				
				if (IsFirstInColumn (loadedField.MainField, i, j))
					Outlines [j].Item [i].AddLine (1);
				
				if (IsLastInLine (loadedField.MainField, i, j))
					Outlines [j].Item [i].AddLine (2);
				
				if (IsLastInColumn (loadedField.MainField, i, j))
					Outlines [j].Item [i].AddLine (4);
			}			
		}



		// Each listed bird toy turns its cell's fish into a bird toy; null entries and non-fish
		// cells are skipped.
		if (loadedField.BirdToys.Count > 0) {
			
			for (int i = 0; i < loadedField.BirdToys.Count; i++) {

				if (loadedField.BirdToys [i] == null)
					continue;

				ItemCoords coords = loadedField.BirdToys [i].Coords;
				Fish fish = mainField [coords.I, coords.J] as Fish;
				if (fish != null) {
					fish.ChangeSuperType (FigureType.BirdToy, true, null);

				}
			}


		} 

		// Yetis stand on the tiles the level puts them on, inside the tile's box if it has one; a
		// yeti of type 2 is an alpha.
		foreach (LevelYetiData yetiData in loadedField.Yetis) {
			Yeti yeti = GenerateYeti ();
			yeti.AlphaYeti = yetiData.Type == 2;
			yeti.Init (new ItemCoords (yetiData.I, yetiData.J), FieldParent, ItemType.Yeti, FieldController);
			SetYetiItem (yeti, mainField [yetiData.I, yetiData.J]);
		}


		if (loadedField.WreathItems.Count > 0) {

			for (int i = 0; i < loadedField.WreathItems.Count; i++) {

				ItemCoords coords = loadedField.WreathItems [i];
				
				// Each wreath is a separate object placed at its coordinates and tied to the 2x2
				// block starting there; it is not stored in either grid.
				GameObject newWreath = Object.Instantiate (WreathPrefab) as GameObject;
				
				newWreath.transform.parent = FieldParent;
				
				newWreath.transform.localPosition = BaseItem.GetLocalPosition (coords);
				
				Wreath wreath = newWreath.GetComponent<Wreath> ();
				
				SetWreathItems (wreath, mainField, coords.I, coords.J);
			}

		}



		// These run last: bag placement reads the final MainField, and the down-item table comes
		// from the level's own generation chances.
		EnableBags (loadedField);
		DetectDownChances (loadedField);



		return loadedField;
	}


	/// <summary>
	/// Builds the down-item table like the color ranges: chances {0, 2, 1} give no Sock range, 0 to
	/// 2 for Cap and 2 to 3 for Candy.
	/// </summary>
	void DetectDownChances (LevelFieldData loadedField)
	{
		_downChances = loadedField.DownItemGeneration.Chances;
		_downRangesMax = new float[_downChances.Length];
		_downRangesMin = new float[_downChances.Length];
		_maxDownRange = 0f;
		for (int i = 0; i < _downChances.Length; i++) {
			_downRangesMax [i] = -1f;
			_downRangesMin [i] = -1f;
			if (_downChances [i] > 0f) {
				_downRangesMin [i] = _maxDownRange;
				_downRangesMax [i] = _maxDownRange + _downChances [i];
				_maxDownRange = _downRangesMax [i];
			}
		}
	}

	void EnableBags (LevelFieldData loadedField)
	{
		// Bags show only when the level's task has a down target; otherwise the whole bag row is
		// hidden.
		if (!loadedField.Task.ContainsTarget (TaskType.down))
			BagsParent.SetActive (false);
		else {
			BagsParent.SetActive (true);
			for (int i = 0; i < loadedField.Bags.Length; i++) {
				if (loadedField.Bags [i]) {
					BagsLine.Item [i].SetActive (true);
					// Walks a bag's column up from index 8 to 1, raising the bag one CELL_SIZE per
					// empty cell until a piece is found; a column whose cells 8 and 7 are holes
					// puts its bag two cells higher. Bags may not be longer than BagsLine.Item.
					for (int j = 8; j > 0; j--) {
						if (IsEmpty (loadedField.MainField [i, j]))
							BagsLine.Item [i].transform.localPosition += new Vector3 (0f, Constants.CELL_SIZE, 0f);
						else
							break;
					}
				} else
					BagsLine.Item [i].SetActive (false);
			}
		}
	}


	/// <summary>
	/// Links the wreath to the 2x2 block whose lowest corner is (i, j): slot 0 is (i+1, j), slot 1
	/// (i+1, j+1), slot 2 (i, j+1) and slot 3 (i, j). Both i+1 and j+1 must lie inside the grid;
	/// null cells leave their slot unset.
	/// </summary>
	private void SetWreathItems (Wreath wreath, BaseItem[,] field, int i, int j)
	{
        if (field[i + 1, j] != null)
            wreath.SetItem(field[i + 1, j], 0);

        if (field[i + 1, j + 1] != null)
            wreath.SetItem(field[i + 1, j + 1], 1);

        if (field[i, j + 1] != null)
            wreath.SetItem(field[i, j + 1], 2);

        if (field[i, j] != null)
            wreath.SetItem(field[i, j], 3);
	}

	/// <summary>
	/// The yeti is given the target as a fish, or null when it holds something else; if that item
	/// is in a box, the box holds the yeti too. The target must not be null, since IsBox is called
	/// on it.
	/// </summary>
	void SetYetiItem (Yeti yeti, BaseItem target)
	{
		yeti.SetItem (target as Fish, false, null);

		if (target.IsBox ()) {
			Box box = target.GetBox ();
			if (box != null)
				box.AddItem (yeti);
		}
	}
		


	private LevelFieldData GenerateFieldForTest (BaseItem[,] mainField, BaseItem[,] backField)
	{
		LevelFieldData loadedField = AppController.GetInstance ().LoadCurrentLevel ();

		_rangesMax = new float[7];
		_rangesMin = new float[7];
		loadedField.BossColor = ItemType.RedTile;

		_maxRange = 0f;
		_chances = loadedField.Chances;
		for (int i = 0; i < loadedField.Chances.Length; i++) {
			_rangesMax [i] = -1f;
			_rangesMin [i] = -1f;
			if (loadedField.Chances [i] > 0f) {
				_rangesMin [i] = _maxRange;
				_rangesMax [i] = _maxRange + loadedField.Chances [i];
				_maxRange = _rangesMax [i];
			}
		}

		loadedField.Task.Moves = 1000;
		loadedField.Task.Bronze = 100000;

		for (int i = 0; i < Constants.FIELD_SIZE; i++) {
			for (int j = 0; j < Constants.FIELD_SIZE; j++) {
				if (i == 5 && j == 5) {
					mainField [i, j] = PoolController.GetFreeItem ();
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, ItemType.OrangeTile, FieldController);
				} else if (i == 6 && j == 5) {
					mainField [i, j] = PoolController.GetFreeItem ();
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, ItemType.RedTile, FieldController);
				} else if (i == 7 && j == 5) {
					mainField [i, j] = PoolController.GetFreeItem ();
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, ItemType.BlueTile, FieldController);
				} else if (i == 5 && j == 6) {
					mainField [i, j] = PoolController.GetFreeItem ();
					
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, ItemType.GreenTile, FieldController);
				} else if (i == 6 && j == 6) {
					mainField [i, j] = PoolController.GetFreeItem ();
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, ItemType.PurpleTile, FieldController);
				} else if (i == 7 && j == 6) {
					mainField [i, j] = PoolController.GetFreeItem ();
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, ItemType.RedTile, FieldController);
				} else if (i == 5 && j == 7) {
					mainField [i, j] = PoolController.GetFreeItem ();
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, ItemType.YellowTile, FieldController);
				} else if (i == 6 && j == 7) {
					mainField [i, j] = PoolController.GetFreeItem ();
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, ItemType.OrangeTile, FieldController);
				} else if (i == 7 && j == 7) {
					mainField [i, j] = PoolController.GetFreeItem ();
					mainField [i, j].Init (new ItemCoords (i, j), FieldParent, ItemType.BlueTile, FieldController);
					(mainField [i, j] as Fish).ChangeSuperType (FigureType.LongHorizontal, false, null);
				} else {
					mainField [i, j] = GenerateHole ();
					mainField [i, j].Type = ItemType.Hole;
					BackgroundLines [j].Item [i].SetActive (false);
				}
			}
		}

		return loadedField;
	}

	/// <summary>
	/// Draws a value from 0 to _maxRange and returns the color whose range holds it; a draw of 0.6
	/// on the table {0.5, 0, 0.3} gives index 2, OrangeTile. When no range matches, as when every
	/// chance is zero, it falls back to BlueTile.
	/// </summary>
	public ItemType GetRandomizedItem ()
	{
		float randomValue = Random.Range (0f, _maxRange);
		for (int i = 0; i < _chances.Length; i++) {
			if (_rangesMax [i] >= 0f && _rangesMin [i] >= 0f && randomValue >= _rangesMin [i] && randomValue < _rangesMax [i]) {      
				return GetItemTypeFromIndex (i);
			}
		}
		return ItemType.BlueTile;
	}

	/// <summary>
	/// Works like GetRandomizedItem over the down table; indices past 2 map to no type, and a miss
	/// falls back to Sock.
	/// </summary>
	public DownItem.DisplayType GetRandomizedDownItemDisplayType ()
	{
		float randomValue = Random.Range (0f, _maxDownRange);
		for (int i = 0; i < _downChances.Length; i++) {
			if (_downRangesMax [i] >= 0f && _downRangesMin [i] >= 0f && randomValue >= _downRangesMin [i] && randomValue < _downRangesMax [i]) {      
				switch (i) {
				case 0:
					return DownItem.DisplayType.Sock;
				case 1:
					return DownItem.DisplayType.Cap;
				case 2:
					return DownItem.DisplayType.Candy;
				}
			}
		}
		return DownItem.DisplayType.Sock;
	}


	/// <summary>
	/// Colors with a positive chance, in index order: chances {0.5, 0, 0.3} give BlueTile and
	/// OrangeTile.
	/// </summary>
	public List<ItemType> GetAvailableFishColors ()
	{
		List<ItemType> colors = new List<ItemType> ();

		for (int i = 0; i < _chances.Length; i++) {
			if (_chances [i] > 0f)
				colors.Add (GetItemTypeFromIndex (i));
		}

		return colors;
	}

	/// <summary>
	/// Index order shared by every table here; an index above 5 maps to RedTile.
	/// </summary>
	ItemType GetItemTypeFromIndex (int i)
	{
		switch (i) {
		case 0:
			return ItemType.BlueTile;

		case 1:
			return ItemType.GreenTile;

		case 2:
			return ItemType.OrangeTile;

		case 3:
			return ItemType.PurpleTile;

		case 4:
			return ItemType.RedTile;

		case 5:
			return ItemType.YellowTile;
		}
		return ItemType.RedTile;
	}

	/// <summary>
	/// This index order matches GetItemTypeFromIndex. Types that are not listed check index 0.
	/// </summary>
	bool IsCanGenerateItem (ItemType type)
	{
		int index = 0;
		switch (type) {
		case ItemType.RedTile:
			index = 4;
			break;
		case ItemType.GreenTile:
			index = 1;
			break;
		case ItemType.BlueTile:
			index = 0;
			break;
		case ItemType.YellowTile:
			index = 5;
			break;
		case ItemType.PurpleTile:
			index = 3;
			break;
		case ItemType.OrangeTile:
			index = 2;
			break;
		}

		if (_chances [index] > 0f)
			return true;

		return false;
	}

	/// <summary>
	/// Replaces each RandomFish cell in the level data with a weighted color from the table built
	/// just before.
	/// </summary>
	void RandomizeField (LevelFieldData loadedField)
	{
		for (int i = 0; i < Constants.FIELD_SIZE; i++) {
			for (int j = 0; j < Constants.FIELD_SIZE; j++) {
				if (loadedField.MainField [i, j] == ItemType.RandomFish) {
					loadedField.MainField [i, j] = GetRandomizedItem ();
				}
			}
		}
		
		for (int i = 0; i < Constants.FIELD_SIZE; i++) {
			for (int j = 0; j < Constants.FIELD_SIZE; j++) {
				if (loadedField.Oil [i, j])
					continue;
			}
			

		}
		
	}

	/// <summary>
	/// Scans i outer and j inner, so cells before (i, j) on both axes already hold their final
	/// types when it is checked. Oil cells keep their type even inside a run.
	/// </summary>
	void BreakDefaultCombinations (LevelFieldData loadedField)
	{
		for (int i = 0; i < Constants.FIELD_SIZE; i++) {
			for (int j = 0; j < Constants.FIELD_SIZE; j++) {
				if (!loadedField.Oil [i, j] && CheckFieldGeneration (i, j, loadedField.MainField [i, j], loadedField.MainField)) {
					loadedField.MainField [i, j] = GetTypeOtherThanNeighbours (i, j, loadedField.MainField [i, j], loadedField.MainField);
				}
			}
		}
	}

	/// <summary>
	/// Each Generate method instantiates its prefab and returns that component, which GetComponent
	/// gives as null if the prefab lacks it.
	/// </summary>
	public Hole GenerateHole ()
	{
		GameObject instance = (GameObject)Object.Instantiate (HolePrefab);
		return instance.GetComponent<Hole> ();
	}

	public DownItem GenerateDownItem ()
	{
		GameObject instance = (GameObject)Object.Instantiate (BootPrefab);
		return instance.GetComponent<DownItem> ();
	}

	public Stone GenerateStone ()
	{
		GameObject instance = (GameObject)Object.Instantiate (StonePrefab);
		return instance.GetComponent<Stone> ();
	}

	public Boss GenerateBoss ()
	{
		GameObject instance = (GameObject)Object.Instantiate (BossPrefab);
		return instance.GetComponent<Boss> ();
	}

	public Jar GenerateJar ()
	{
		GameObject instance = (GameObject)Object.Instantiate (JarPrefab);
		return instance.GetComponent<Jar> ();
	}

	public Yeti GenerateYeti ()
	{
		GameObject instance = (GameObject)Object.Instantiate (YetiPrefab);
		return instance.GetComponent<Yeti> ();
	}

	public YetiHome GenerateYetiHome ()
	{
		GameObject instance = (GameObject)Object.Instantiate (YetiHomePrefab);
		return instance.GetComponent<YetiHome> ();
	}

	public Elf GenerateElf ()
	{
		GameObject instance = (GameObject)Object.Instantiate (ElfPrefab);
		return instance.GetComponent<Elf> ();
	}
	
	public Spirit GenerateSpirit ()
	{
		GameObject instance = (GameObject)Object.Instantiate (SpiritPrefab);
		return instance.GetComponent<Spirit> ();
	}

	public Box GenerateBox ()
	{
		GameObject instance = (GameObject)Object.Instantiate (BoxPrefab);
		return instance.GetComponent<Box> ();
	}

	/// <summary>
	/// True when the cell and both cells before it along i, or both before it along j, share its
	/// fish type; Red at (2, 4), (3, 4) and (4, 4) makes the check at (4, 4) true. k = 0 always
	/// counts the cell itself, so a count of three needs both earlier cells to match. None and
	/// non-fish types never match.
	/// </summary>
	private bool CheckFieldGeneration (int i, int j, ItemType type, ItemType[,] field)
	{
		if (type == ItemType.None)
			return false;

		if (!FieldController.IsFish (type))
			return false;

		List<Vector2> verticalRun = new List<Vector2> ();
		List<Vector2> horizontalRun = new List<Vector2> ();

		for (int k = 0; k < 3; k++) {
			if (i - k >= 0 && field [i - k, j] == type)
				horizontalRun.Add (new Vector2 (j, i - k));

			if (j - k >= 0 && field [i, j - k] == type)
				verticalRun.Add (new Vector2 (j - k, i));

			if (verticalRun.Count == 3 || horizontalRun.Count == 3) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Collects the fish types of the four direct neighbours, then tries ItemType values 1 to 5 in
	/// order and takes the first one absent from them whose color has a positive chance. If none
	/// qualifies, the weighted random pick is kept, which may repeat a neighbour.
	/// </summary>
	ItemType GetTypeOtherThanNeighbours (int i, int j, ItemType type, ItemType[,] field)
	{
		List<ItemType> neighbourTypes = new List<ItemType> ();

		if (i - 1 >= 0 && FieldController.IsFish (field [i - 1, j]))
			neighbourTypes.Add (field [i - 1, j]);

		if (i + 1 <= 8 && FieldController.IsFish (field [i + 1, j]))
			neighbourTypes.Add (field [i + 1, j]);

		if (j - 1 >= 0 && FieldController.IsFish (field [i, j - 1]))
			neighbourTypes.Add (field [i, j - 1]);

		if (j + 1 <= 8 && FieldController.IsFish (field [i, j + 1]))
			neighbourTypes.Add (field [i, j + 1]);

		ItemType result = GetRandomizedItem ();

		for (int k = 1; k < 6; k++) {
			if (!neighbourTypes.Contains ((ItemType)k) && IsCanGenerateItem ((ItemType)k)) {
				result = (ItemType)k;

				break;
			}					
		}

		return result;
	}
	#endregion
}

/// <summary>
/// Serializable so the inspector can fill each row; a grid is an array of these, indexed
/// [j].Item[i].
/// </summary>
[System.Serializable]
public class BackgroundCellLine
{
    public GameObject[] Item;
}

[System.Serializable]
public class OutlineLine
{
    public FieldOutlineController[] Item;
}
