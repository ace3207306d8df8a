using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Drives the match-3 board and owns its sub-controllers. It builds the board from the current
/// level, swaps two neighbours on a tap or a drag, destroys the lines a swap makes through
/// TilesDestroyer, lets the pieces fall and new tiles drop in while the falls make new lines, mixes
/// a board that has no possible move, and reports each move to TaskController.
/// </summary>
public class FieldController : MonoBehaviour
{
	private const int TILE_POOL_SIZE = 100;
	private const int EFFECTS_POOL_SIZE = 4;
	private const int MAX_MIXES_IN_ROW = 5;

	public TaskController TaskController;
	public FieldSoundController SoundController;
	public FieldParticlesController ParticlesController;
	public EffectsPoolController EffectsController;
	public TilePoolController PoolController;
	public BonusesController BonusesController;
	public FieldGenerator FieldGenerator;
	public FieldTutorialsContoller TutorialsController;
	public Tornado Tornado;

	private BaseItem[,] _mainField = new BaseItem[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
	private BaseItem[,] _backField = new BaseItem[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
	private LevelFieldData _levelData;
	private TilesDestroyer _destroyer;
	private ItemsMoveController _moveController = new ItemsMoveController();

	private SelectableItem _selectedItem;
	private bool _isStepRunning;
	private bool _isMoveCounted;
	private List<BaseItem> _movedItems = new List<BaseItem>();
	private int[] _newItemsInColumn = new int[Constants.FIELD_SIZE];
	private int _cascade;
	private int _mixesInRow;

	private List<Yeti> _yetis = new List<Yeti>();
	private int _destroyedTiles;
	private int _downItemsMade;
	private int _lastDownItemAt;
	private bool _arePiecesMoved;
	private int _piecesMoving;
	private bool _isOilDamaged;
	private bool _isBossDamaged;

	private Action<SelectableItem> _onSelected;
	private SelectionFilter _selectionFilter;
	private Tail _tail;
	private List<Fish> _hintItems = new List<Fish>();

	/// <summary>
	/// Colour tiles are the FishBegin..FishEnd range.
	/// </summary>
	public static bool IsFish(ItemType type)
	{
		return type >= ItemType.FishBegin && type <= ItemType.FishEnd;
	}

	/// <summary>
	/// The board and the goals are ready before any Start, since the bonus bar asks the tutorials
	/// about the level in its own Start.
	/// </summary>
	void Awake()
	{
		PoolController.Prepare(TILE_POOL_SIZE);
		EffectsController.Prepare(EffectType.Fireball, EFFECTS_POOL_SIZE);
		_levelData = FieldGenerator.GenerateField(_mainField, _backField);
		_destroyer = new TilesDestroyer(this, _mainField, _backField);
		_yetis.AddRange(FieldGenerator.FieldParent.GetComponentsInChildren<Yeti>(true));

		float scale = FieldGenerator.FieldParent.localScale.x;
		TaskController.Init(_levelData.Task, scale, _levelData.dX, _levelData.dY);
		TutorialsController.Init(scale, _levelData.dX, _levelData.dY);
	}

	/// <summary>
	/// The goals window opens once the scene is loaded; a board with no possible move is mixed
	/// before the first move.
	/// </summary>
	void Start()
	{
		AppController.GetInstance().WindowsController.ShowWindow(WindowType.LevelTasks);
		_isStepRunning = true;
		OnBoardStill();
	}

	/// <summary>
	/// Input waits while a move runs, while a window is open and once the level is decided.
	/// </summary>
	public bool GetInputLockedState()
	{
		return _isStepRunning || TaskController.GetIsWinState() || TaskController.GetIsLooseState()
			|| AppController.GetInstance().WindowsController.WindowsCount() > 0;
	}

	/// <summary>
	/// The first tap selects; a tap on a neighbour swaps the two, a tap elsewhere selects that item
	/// instead and a second tap on the selected item drops it. Returns whether the item should show
	/// as selected.
	/// </summary>
	public bool OnItemSelect(SelectableItem item)
	{
		if (GetSelectionModeState())
		{
			if (IsInSelection(item, _selectionFilter))
			{
				SelectInSelectionMode(item);
			}
			return false;
		}

		if (!IsFree(item))
		{
			return false;
		}

		SelectableItem selected = _selectedItem;
		_selectedItem = null;
		if (selected == item)
		{
			return false;
		}

		if (selected != null)
		{
			selected.EnableSelectionIndicator(false);
			if (IsNear(selected, item))
			{
				Swap(selected as MovingItem, item as MovingItem);
				return false;
			}
		}

		_selectedItem = item;
		return true;
	}

	/// <summary>
	/// Dragging from the selected item onto a neighbour swaps the two.
	/// </summary>
	public void OnSelectableItemMouseEnter(SelectableItem item)
	{
		if (_selectedItem != null && IsFree(item) && IsNear(_selectedItem, item))
		{
			SelectableItem selected = _selectedItem;
			_selectedItem = null;
			selected.EnableSelectionIndicator(false);
			Swap(selected as MovingItem, item as MovingItem);
		}
	}

	bool IsNear(BaseItem first, BaseItem second)
	{
		return Mathf.Abs(first.Coords.I - second.Coords.I) + Mathf.Abs(first.Coords.J - second.Coords.J) == 1;
	}

	/// <summary>
	/// Free pieces can be swapped and fall: tiles and down items that no box, wreath, yeti, tape,
	/// conch or oil holds.
	/// </summary>
	bool IsFree(BaseItem item)
	{
		Fish fish = item as Fish;
		if (fish != null)
		{
			return !(fish.IsInAquarium() || fish.IsInConch() || fish.IsInOil() || fish.IsBox() || fish.IsWreathItem() || fish.IsYetiItem());
		}
		return item is DownItem && !item.IsBox();
	}

	/// <summary>
	/// The colour a piece matches by, or None: a colour tile that no box, wreath box or conch covers
	/// matches; tape and oil break when it does.
	/// </summary>
	ItemType GetMatchColor(BaseItem item)
	{
		Fish fish = item as Fish;
		if (fish == null || !IsFish(fish.Type) || fish.IsBox() || fish.IsWreathBox() || fish.IsInConch())
		{
			return ItemType.None;
		}
		return fish.Type;
	}

	bool IsBlast(Fish fish)
	{
		FigureType type = fish.GetSuperType();
		return type == FigureType.LongHorizontal || type == FigureType.LongVertical || type == FigureType.Cross;
	}

	/// <summary>
	/// Cells of the level: every cell but the holes and the cells past its columns and rows.
	/// </summary>
	bool IsBoardCell(int i, int j)
	{
		return _levelData.MainField[i, j] != ItemType.None && _levelData.MainField[i, j] != ItemType.Hole;
	}

	/// <summary>
	/// Moves the piece to the cell in the grid; its old cell is emptied unless another piece has
	/// taken it already. The piece slides there with the next MoveItems.
	/// </summary>
	void PutItem(BaseItem item, int i, int j)
	{
		if (_mainField[item.Coords.I, item.Coords.J] == item)
		{
			_mainField[item.Coords.I, item.Coords.J] = null;
		}
		_mainField[i, j] = item;
		item.Coords = new ItemCoords(i, j);
		if (!_movedItems.Contains(item))
		{
			_movedItems.Add(item);
		}
	}

	void MoveItems(Action onMoved)
	{
		_moveController.Prepare();
		foreach (BaseItem item in _movedItems)
		{
			_moveController.AddItemToMove(new MoveInfo(item as MovingItem, item.Coords));
		}
		_moveController.StartMove(onMoved);
	}

	void Swap(MovingItem first, MovingItem second)
	{
		_isStepRunning = true;
		_movedItems = new List<BaseItem>();
		ExchangeCells(first, second);
		first.StartSwapAnimation(true);
		second.StartSwapAnimation(false);
		MoveItems(OnSwapMoved);
	}

	void ExchangeCells(BaseItem first, BaseItem second)
	{
		ItemCoords coords = first.Coords;
		PutItem(first, second.Coords.I, second.Coords.J);
		PutItem(second, coords.I, coords.J);
	}

	/// <summary>
	/// A swap that makes nothing is undone and costs no move; else the move starts.
	/// </summary>
	void OnSwapMoved()
	{
		ComboInfoContainer combos = GetSwapCombos(_movedItems[0], _movedItems[1]);
		if (!combos.IsHasCombos())
		{
			ExchangeCells(_movedItems[0], _movedItems[1]);
			MoveItems(OnBoardStill);
			return;
		}

		TutorialsController.ReportSwapEnded();
		TaskController.ReportStepStarted();
		_isMoveCounted = true;
		_cascade = 0;
		DestroyCombos(combos);
	}

	/// <summary>
	/// Whether the swap fires by itself: a colour bomb with a tile or another bomb, or two line or
	/// cross pieces.
	/// </summary>
	bool IsSpecialSwap(BaseItem first, BaseItem second)
	{
		Fish firstFish = first as Fish;
		Fish secondFish = second as Fish;
		if (firstFish == null || secondFish == null)
		{
			return false;
		}
		if (firstFish.Type == ItemType.RunFish || secondFish.Type == ItemType.RunFish)
		{
			return GetMatchColor(firstFish) != ItemType.None || GetMatchColor(secondFish) != ItemType.None || firstFish.Type == secondFish.Type;
		}
		return IsBlast(firstFish) && IsBlast(secondFish);
	}

	/// <summary>
	/// A colour bomb swapped with a tile takes every tile of that colour, and with another bomb the
	/// tiles of a random colour; two line or cross pieces fire together as a bigger one; any other
	/// swap counts the lines it makes.
	/// </summary>
	ComboInfoContainer GetSwapCombos(BaseItem first, BaseItem second)
	{
		if (!IsSpecialSwap(first, second))
		{
			return FindCombos();
		}

		ComboInfoContainer combos = new ComboInfoContainer();
		CombinationInfo info = new CombinationInfo();
		if (second.Type == ItemType.RunFish)
		{
			BaseItem bomb = second;
			second = first;
			first = bomb;
		}
		info.Center = first;
		if (first.Type != ItemType.RunFish)
		{
			MergeBlasts(first as Fish, second as Fish);
			info.Items.Add(second);
			combos.Simple.Add(info);
		}
		else
		{
			if (second.Type == ItemType.RunFish)
			{
				info.Items.Add(second);
				GetRandomColorItems(info.Items);
			}
			else
			{
				AddColorItems(second.Type, info.Items);
			}
			combos.SameColor.Add(info);
		}
		return combos;
	}

	/// <summary>
	/// Two lines cross each other, a line and a cross sweep three rows and three columns, two
	/// crosses blow up the 5x5 square around the first.
	/// </summary>
	void MergeBlasts(Fish first, Fish second)
	{
		bool firstCross = first.GetSuperType() == FigureType.Cross;
		bool secondCross = second.GetSuperType() == FigureType.Cross;
		if (firstCross && secondCross)
		{
			first.ChangeSuperType(FigureType.DoubleCross, true);
		}
		else if (firstCross || secondCross)
		{
			first.ChangeSuperType(FigureType.LongCross, true);
		}
		else if (first.GetSuperType() == second.GetSuperType())
		{
			second.ChangeSuperType(first.GetSuperType() == FigureType.LongHorizontal ? FigureType.LongVertical : FigureType.LongHorizontal, true);
		}
	}

	/// <summary>
	/// Finds every line of three or more tiles of one colour. Lines that share a tile make one
	/// combination: with a line of five a colour bomb, with crossing lines a cross, with a line of
	/// four a line piece along it, else a simple match. The new piece is made from a tile that has
	/// just moved where there is one.
	/// </summary>
	ComboInfoContainer FindCombos()
	{
		List<List<BaseItem>> lines = new List<List<BaseItem>>();
		for (int n = 0; n < Constants.FIELD_SIZE; n++)
		{
			AddLines(lines, n, true);
			AddLines(lines, n, false);
		}

		ComboInfoContainer combos = new ComboInfoContainer();
		while (lines.Count > 0)
		{
			List<List<BaseItem>> group = new List<List<BaseItem>>();
			group.Add(lines[0]);
			lines.RemoveAt(0);
			for (int g = 0; g < group.Count; g++)
			{
				for (int l = lines.Count - 1; l >= 0; l--)
				{
					if (lines[l].Exists(group[g].Contains))
					{
						group.Add(lines[l]);
						lines.RemoveAt(l);
					}
				}
			}
			AddCombination(combos, group);
		}
		AddBoots(combos);
		return combos;
	}

	/// <summary>
	/// A down item resting on the last cell of a column with a bag falls into the bag.
	/// </summary>
	void AddBoots(ComboInfoContainer combos)
	{
		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			int j = 8;
			while (j > 0 && !IsBoardCell(i, j))
			{
				j--;
			}
			if (_levelData.Bags[i] && _mainField[i, j] is DownItem && IsFree(_mainField[i, j]))
			{
				combos.Boots.Add(_mainField[i, j]);
			}
		}
	}

	/// <summary>
	/// Adds the runs of three or more along row n (horizontal) or column n.
	/// </summary>
	void AddLines(List<List<BaseItem>> lines, int n, bool horizontal)
	{
		List<BaseItem> line = new List<BaseItem>();
		for (int k = 0; k <= Constants.FIELD_SIZE; k++)
		{
			BaseItem item = k == Constants.FIELD_SIZE ? null : horizontal ? _mainField[k, n] : _mainField[n, k];
			ItemType color = GetMatchColor(item);
			if (line.Count > 0 && color != GetMatchColor(line[0]))
			{
				if (line.Count >= 3)
				{
					lines.Add(line);
				}
				line = new List<BaseItem>();
			}
			if (color != ItemType.None)
			{
				line.Add(item);
			}
		}
	}

	void AddCombination(ComboInfoContainer combos, List<List<BaseItem>> group)
	{
		List<BaseItem> longest = group[0];
		List<BaseItem> crossing = new List<BaseItem>();
		foreach (List<BaseItem> line in group)
		{
			if (line.Count > longest.Count)
			{
				longest = line;
			}
			foreach (List<BaseItem> other in group)
			{
				if (other != line)
				{
					crossing.AddRange(line.FindAll(other.Contains));
				}
			}
		}

		CombinationInfo info = new CombinationInfo();
		List<CombinationInfo> kind = combos.Simple;
		if (longest.Count >= Constants.SUPER_LONG_COUNT)
		{
			kind = combos.SuperLong;
		}
		else if (crossing.Count > 0)
		{
			kind = combos.Crosses;
			longest = crossing;
		}
		else if (longest.Count == Constants.LONG_COUNT)
		{
			kind = longest[0].Coords.J == longest[1].Coords.J ? combos.LongHorizontal : combos.LongVertical;
		}

		info.Center = longest.Find(_movedItems.Contains);
		if (info.Center == null)
		{
			info.Center = longest[longest.Count / 2];
		}
		foreach (List<BaseItem> line in group)
		{
			foreach (BaseItem item in line)
			{
				if (item != info.Center && !info.Items.Contains(item))
				{
					info.Items.Add(item);
				}
			}
		}
		kind.Add(info);
	}

	void DestroyCombos(ComboInfoContainer combos)
	{
		SoundManager.PlayComboSound(_cascade);
		_cascade++;
		_destroyer.StartDestroyAnimation(combos, Fall);
	}

	/// <summary>
	/// Each empty cell takes the nearest free piece above it, falling through holes, or a new tile
	/// from above the board when nothing fixed is in the way; an empty cell under a fixed piece takes
	/// a free piece resting beside it one row up. Then every piece slides to its cell at once.
	/// </summary>
	void Fall()
	{
		_movedItems = new List<BaseItem>();
		_newItemsInColumn = new int[Constants.FIELD_SIZE];
		foreach (BaseItem item in _mainField)
		{
			Elf elf = item as Elf;
			if (elf != null && elf.IsNeedToMoveUp())
			{
				ClimbElf(elf);
			}
		}
		bool isFilled = true;
		while (isFilled)
		{
			isFilled = false;
			for (int j = 8; j >= 0; j--)
			{
				for (int i = 0; i < Constants.FIELD_SIZE; i++)
				{
					if (_mainField[i, j] == null && IsBoardCell(i, j) && FillCell(i, j))
					{
						isFilled = true;
					}
				}
			}
		}
		MoveItems(OnFallEnded);
	}

	bool FillCell(int i, int j)
	{
		for (int k = j - 1; k >= 0; k--)
		{
			BaseItem item = _mainField[i, k];
			if (item == null || item.Type == ItemType.Hole)
			{
				continue;
			}
			if (!IsFree(item))
			{
				return FillFromSide(i, j);
			}
			PutItem(item, i, j);
			return true;
		}

		// New tiles queue up above the column, the first one lowest.
		_newItemsInColumn[i]++;
		MovingItem newItem = GetNewItem(i);
		Vector3 start = BaseItem.GetLocalPosition(new ItemCoords(i, -_newItemsInColumn[i]));
		newItem.InitAtPosition(new ItemCoords(i, j), start, FieldGenerator.FieldParent, newItem is DownItem ? ItemType.DownItem : FieldGenerator.GetRandomizedItem(), this);
		PutItem(newItem, i, j);
		return true;
	}

	bool FillFromSide(int i, int j)
	{
		for (int n = i - 1; n <= i + 1; n += 2)
		{
			if (n >= 0 && n < Constants.FIELD_SIZE && _mainField[n, j] != null && IsFree(_mainField[n, j - 1]))
			{
				PutItem(_mainField[n, j - 1], i, j);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Lines made by the fall are destroyed in turn, each cascade charging the dragon.
	/// </summary>
	void OnFallEnded()
	{
		ComboInfoContainer combos = FindCombos();
		if (combos.IsHasCombos())
		{
			BonusesController.OnAutoCombination(combos.NoBootsLength());
			DestroyCombos(combos);
		}
		else
		{
			OnBoardStill();
		}
	}

	/// <summary>
	/// A still board with no possible move is mixed; else a spinning tornado is told the mix is done,
	/// and the move ends and is reported.
	/// </summary>
	void OnBoardStill()
	{
		if (!TaskController.GetIsWinState() && !HasPossibleMove())
		{
			Mix();
			return;
		}

		_mixesInRow = 0;
		if (_isMoveCounted && !_arePiecesMoved && !TaskController.GetIsWinState())
		{
			MovePieces();
			return;
		}
		_isStepRunning = false;
		if (Tornado.gameObject.activeSelf)
		{
			Tornado.ReportFieldMixed();
		}
		if (_isMoveCounted)
		{
			_isMoveCounted = false;
			_arePiecesMoved = false;
			TaskController.ReportStepFinished();
			TutorialsController.ReportStepFinished();
		}
	}

	/// <summary>
	/// Whether a swap of two free neighbours makes a line or fires by itself.
	/// </summary>
	bool HasPossibleMove()
	{
		ItemType[,] colors = new ItemType[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; j++)
			{
				colors[i, j] = GetMatchColor(_mainField[i, j]);
			}
		}

		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; j++)
			{
				for (int d = 0; d < 2; d++)
				{
					int ni = i + 1 - d;
					int nj = j + d;
					if (ni > 8 || nj > 8 || !IsFree(_mainField[i, j]) || !IsFree(_mainField[ni, nj]))
					{
						continue;
					}
					if (IsSpecialSwap(_mainField[i, j], _mainField[ni, nj]))
					{
						return true;
					}

					ItemType color = colors[i, j];
					colors[i, j] = colors[ni, nj];
					colors[ni, nj] = color;
					bool isLine = IsLineAt(colors, i, j) || IsLineAt(colors, ni, nj);
					colors[ni, nj] = colors[i, j];
					colors[i, j] = color;
					if (isLine)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	bool IsLineAt(ItemType[,] colors, int i, int j)
	{
		if (colors[i, j] == ItemType.None)
		{
			return false;
		}
		return CountSame(colors, i, j, 1, 0) + CountSame(colors, i, j, -1, 0) >= 2
			|| CountSame(colors, i, j, 0, 1) + CountSame(colors, i, j, 0, -1) >= 2;
	}

	int CountSame(ItemType[,] colors, int i, int j, int di, int dj)
	{
		int count = 0;
		for (int k = 1; i + k * di >= 0 && i + k * di < Constants.FIELD_SIZE && j + k * dj >= 0 && j + k * dj < Constants.FIELD_SIZE; k++)
		{
			if (colors[i + k * di, j + k * dj] != colors[i, j])
			{
				break;
			}
			count++;
		}
		return count;
	}

	/// <summary>
	/// Shuffles the free tiles over their cells. A board still without a move after five mixes in
	/// a row loses the level.
	/// </summary>
	void Mix()
	{
		if (_mixesInRow == MAX_MIXES_IN_ROW)
		{
			_mixesInRow = 0;
			_isStepRunning = false;
			_isMoveCounted = false;
			TaskController.Report5MixesInRow();
			return;
		}

		_mixesInRow++;
		List<BaseItem> items = new List<BaseItem>();
		List<ItemCoords> cells = new List<ItemCoords>();
		foreach (BaseItem item in _mainField)
		{
			if (item is Fish && IsFree(item))
			{
				items.Add(item);
				cells.Add(item.Coords);
			}
		}

		_movedItems = new List<BaseItem>();
		for (int n = cells.Count - 1; n >= 0; n--)
		{
			int k = Random.Range(0, n + 1);
			PutItem(items[k], cells[n].I, cells[n].J);
			items.RemoveAt(k);
		}
		MoveItems(OnFallEnded);
	}

	/// <summary>
	/// After a move the pieces take their turn: echinus counters count down and one reaching zero
	/// loses the level; birds jump up a row, and a bird on the top row escapes; yetis jump to a
	/// tile around them; spirits take a tile of their colour beside them; a boss that was not hit
	/// flies to another tile; oil that was not hit spreads to a tile beside it; then the
	/// generators spawn. The board falls again once every piece has landed.
	/// </summary>
	void MovePieces()
	{
		_arePiecesMoved = true;
		_movedItems = new List<BaseItem>();
		_piecesMoving = 1;
		List<BaseItem> pieces = new List<BaseItem>();
		for (int j = 0; j < Constants.FIELD_SIZE; j++)
		{
			for (int i = 0; i < Constants.FIELD_SIZE; i++)
			{
				if (_mainField[i, j] != null)
				{
					pieces.Add(_mainField[i, j]);
				}
			}
		}

		foreach (BaseItem piece in pieces)
		{
			Fish fish = piece as Fish;
			if (fish != null && fish.IsEchinus() && fish.DecreaseEchinus())
			{
				_isStepRunning = false;
				_isMoveCounted = false;
				TaskController.ReportEchinusExplode();
				return;
			}
		}

		List<Fish> oil = new List<Fish>();
		int birds = 0;
		int elves = 0;
		foreach (BaseItem piece in pieces)
		{
			Fish fish = piece as Fish;
			if (fish != null && fish.IsInOil())
			{
				oil.Add(fish);
			}
			if (fish != null && fish.IsBirdToy())
			{
				birds++;
				MoveBird(fish);
			}
			else if (piece is Elf)
			{
				elves++;
			}
			else if (piece is Spirit)
			{
				MoveSpirit(piece as Spirit);
			}
			else if (piece is Boss && !_isBossDamaged)
			{
				MoveBoss(piece as Boss);
			}
		}

		foreach (Yeti yeti in _yetis)
		{
			List<Fish> tiles = new List<Fish>();
			foreach (ItemCoords move in yeti.GetAllPossibleMoves())
			{
				int i = yeti.Coords.I + move.I;
				int j = yeti.Coords.J + move.J;
				if (i >= 0 && i < Constants.FIELD_SIZE && j >= 0 && j < Constants.FIELD_SIZE && yeti.CanStepOn(_mainField[i, j]))
				{
					tiles.Add(_mainField[i, j] as Fish);
				}
			}
			if (yeti.IsCanMove() && tiles.Count > 0)
			{
				yeti.JumpToItem(tiles[Random.Range(0, tiles.Count)]);
				_movedItems.Add(yeti);
			}
		}

		if (!_isOilDamaged)
		{
			List<Fish> tiles = new List<Fish>();
			foreach (Fish fish in oil)
			{
				AddPlainTilesAround(fish.Coords, tiles);
			}
			if (tiles.Count > 0)
			{
				tiles[Random.Range(0, tiles.Count)].SetOilState(true);
			}
		}
		_isOilDamaged = false;
		_isBossDamaged = false;

		foreach (BirdToyGenerator generator in _levelData.BirdGenerators)
		{
			BaseItem item = _mainField[generator.GetPos().I, generator.GetPos().J];
			if (IsPlainTile(item))
			{
				generator.TryGenerate(birds, item as Fish, _destroyedTiles);
			}
		}
		foreach (ElfGenerator generator in _levelData.ElfGenerators)
		{
			BaseItem item = _mainField[generator.GetPos().I, generator.GetPos().J];
			if (IsPlainTile(item) && generator.CanGenerate(elves, _destroyedTiles))
			{
				Elf elf = FieldGenerator.GenerateElf();
				elf.Init(item.Coords, FieldGenerator.FieldParent, ItemType.Elf, this);
				_mainField[item.Coords.I, item.Coords.J] = elf;
				_movedItems.Remove(item);
				PoolController.ReleaseItem(item as MovingItem);
				elf.PlaySpawnAnimation();
			}
		}
		foreach (YetiGenerator generator in _levelData.YetiGenerators)
		{
			YetiHome home = _mainField[generator.GetPos().I, generator.GetPos().J] as YetiHome;
			if (home != null && generator.CanGenerate(_yetis.Count, _destroyedTiles))
			{
				_yetis.Add(home.GetYeti(generator.IsAlphaYeti(Random.Range(0f, 1f))));
			}
		}
		MoveItems(OnPieceMoved);
	}

	void OnPieceMoved(Fish piece)
	{
		OnPieceMoved();
	}

	void OnPieceMoved()
	{
		_piecesMoving--;
		if (_piecesMoving == 0)
		{
			Fall();
		}
	}

	/// <summary>
	/// A plain colour tile free to move: the kind generators turn into their piece and spirits,
	/// the boss and oil take.
	/// </summary>
	bool IsPlainTile(BaseItem item)
	{
		Fish fish = item as Fish;
		return fish != null && IsFish(fish.Type) && fish.GetSuperType() == FigureType.Simple && IsFree(fish);
	}

	void AddPlainTilesAround(ItemCoords coords, List<Fish> tiles)
	{
		for (int d = 0; d < 4; d++)
		{
			int i = coords.I + (d == 0 ? 1 : d == 1 ? -1 : 0);
			int j = coords.J + (d == 2 ? 1 : d == 3 ? -1 : 0);
			if (i >= 0 && i < Constants.FIELD_SIZE && j >= 0 && j < Constants.FIELD_SIZE && IsPlainTile(_mainField[i, j]))
			{
				tiles.Add(_mainField[i, j] as Fish);
			}
		}
	}

	/// <summary>
	/// The piece takes the cell and what was there goes to the piece's cell; the piece gets there
	/// by its own animation, the other with the next MoveItems.
	/// </summary>
	void TakeCell(BaseItem piece, int i, int j)
	{
		ItemCoords coords = piece.Coords;
		BaseItem other = _mainField[i, j];
		PutItem(piece, i, j);
		_movedItems.Remove(piece);
		if (other != null)
		{
			PutItem(other, coords.I, coords.J);
		}
	}

	/// <summary>
	/// A hit elf climbs to the cell above, unless a piece that cannot move is there.
	/// </summary>
	void ClimbElf(Elf elf)
	{
		BaseItem above = _mainField[elf.Coords.I, elf.Coords.J - 1];
		if (above != null && !IsFree(above))
		{
			elf.DontMove();
			return;
		}
		TakeCell(elf, elf.Coords.I, elf.Coords.J - 1);
		elf.MoveUpStart();
	}

	/// <summary>
	/// A free bird jumps to the cell above when what is there can move; from the top row it
	/// escapes, and the level goes on only if the player buys it back, which finds it.
	/// </summary>
	void MoveBird(Fish bird)
	{
		if (!IsFree(bird))
		{
			return;
		}
		if (IsOnTop(bird.Coords))
		{
			_piecesMoving++;
			bird.SetEscaped(true);
			bird.BirdPlayJumpAnimation(null, OnBirdEscaped);
			return;
		}
		BaseItem above = _mainField[bird.Coords.I, bird.Coords.J - 1];
		if (above == null || IsFree(above))
		{
			_piecesMoving++;
			TakeCell(bird, bird.Coords.I, bird.Coords.J - 1);
			bird.BirdPlayJumpAnimation(null, OnPieceMoved);
		}
	}

	void OnBirdEscaped(Fish bird)
	{
		TaskController.PostLevelHelper.ShowEscapedBirdWindow(delegate
		{
			bird.SetEscaped(false);
			_destroyer.StartSingleDestroyAnimation(bird, OnPieceMoved);
		});
	}

	/// <summary>
	/// A spirit that has not taken its fill flies to a tile of its colour beside it (any colour
	/// for the coloured spirit) and takes it.
	/// </summary>
	void MoveSpirit(Spirit spirit)
	{
		List<Fish> tiles = new List<Fish>();
		AddPlainTilesAround(spirit.Coords, tiles);
		// The spirits are listed in the same colour order as the tiles.
		tiles.RemoveAll(fish => spirit.Type != ItemType.SpiritColored && fish.Type != ItemType.RedTile + (spirit.Type - ItemType.SpiritRed));
		if (spirit.Ready || tiles.Count == 0)
		{
			return;
		}

		Fish tile = tiles[Random.Range(0, tiles.Count)];
		_piecesMoving++;
		_mainField[tile.Coords.I, tile.Coords.J] = null;
		TakeCell(spirit, tile.Coords.I, tile.Coords.J);
		spirit.MoveToTarget(spirit.Coords, delegate(Spirit taker)
		{
			taker.TakeItem();
			PoolController.ReleaseItem(tile);
			OnPieceMoved();
		});
	}

	/// <summary>
	/// A boss that was not hit during the move comes round and flies to a random tile, which takes
	/// its place.
	/// </summary>
	void MoveBoss(Boss boss)
	{
		boss.Stun(false);
		List<Fish> tiles = new List<Fish>();
		foreach (BaseItem item in _mainField)
		{
			if (IsPlainTile(item))
			{
				tiles.Add(item as Fish);
			}
		}
		if (tiles.Count == 0)
		{
			return;
		}

		Fish tile = tiles[Random.Range(0, tiles.Count)];
		_piecesMoving++;
		TakeCell(boss, tile.Coords.I, tile.Coords.J);
		boss.MoveToTarget(boss.Coords, OnPieceMoved);
	}

	/// <summary>
	/// A down item comes down a column the level drops them into, in place of a new tile, once
	/// `step` tiles have been destroyed since the last one, while fewer than the level's maximum
	/// have come and fewer than its maximum on the board are there.
	/// </summary>
	MovingItem GetNewItem(int i)
	{
		DownItemGenerationData drops = _levelData.DownItemGeneration;
		if (drops.TargetInputs[i] && _downItemsMade < drops.Quantity && drops.OnFieldDownItems < drops.MaxOnField
			&& _destroyedTiles - _lastDownItemAt >= drops.Period)
		{
			_downItemsMade++;
			_lastDownItemAt = _destroyedTiles;
			drops.OnFieldDownItems++;
			DownItem item = FieldGenerator.GenerateDownItem();
			item.DisplayTypeSelf = FieldGenerator.GetRandomizedDownItemDisplayType();
			return item;
		}
		return PoolController.GetFreeItem();
	}

	/// <summary>
	/// The next selected item goes to onSelected; a null item means the selection was cancelled.
	/// A tile selected for a swap is dropped.
	/// </summary>
	public void PrepareSelectionMode(Action<SelectableItem> onSelected, SelectionFilter filter)
	{
		if (_selectedItem != null)
		{
			_selectedItem.EnableSelectionIndicator(false);
			_selectedItem = null;
		}
		_onSelected = onSelected;
		_selectionFilter = filter;
	}

	public bool GetSelectionModeState()
	{
		return _onSelected != null;
	}

	public void EndSelectionMode()
	{
		SelectInSelectionMode(null);
	}

	void SelectInSelectionMode(SelectableItem item)
	{
		Action<SelectableItem> onSelected = _onSelected;
		_onSelected = null;
		onSelected(item);
	}

	/// <summary>
	/// Colour tiles, line and cross pieces can always be picked; colour bombs, stones, down items
	/// and ice only where the filter includes them; pieces that cannot move not where it excludes
	/// them.
	/// </summary>
	bool IsInSelection(SelectableItem item, SelectionFilter filter)
	{
		if (filter.ExcludeInstances.Contains(item) || (filter.ExcludeStatic && !IsFree(item)))
		{
			return false;
		}
		if (item.Type == ItemType.RunFish)
		{
			return filter.IncludeSuperLong;
		}
		if (item is Stone)
		{
			return filter.IncludeBlock;
		}
		if (item is DownItem)
		{
			return filter.IncludeDown;
		}
		if (item is Jar)
		{
			return filter.IncludeIce;
		}
		return IsFish(item.Type);
	}

	/// <summary>
	/// A booster's damage is over: the pieces fall and new tiles drop in, with no move counted.
	/// </summary>
	void EndDestroySequence()
	{
		_destroyer.EndDamageSequence();
		_cascade = 0;
		Fall();
	}

	/// <summary>
	/// The tutorial's hint: the tiles at these cells bounce until they move or the next hint comes.
	/// </summary>
	public void ForceHintItems(List<ItemCoords> coords)
	{
		foreach (Fish fish in _hintItems)
		{
			fish.StopJumpAnim();
		}
		_hintItems = new List<Fish>();
		foreach (ItemCoords cell in coords)
		{
			Fish fish = _mainField[cell.I, cell.J] as Fish;
			if (fish != null)
			{
				fish.StartJumpAnim();
				_hintItems.Add(fish);
			}
		}
	}

	/// <summary>
	/// Whether no cell of the level lies above these coordinates in their column.
	/// </summary>
	public bool IsOnTop(ItemCoords coords)
	{
		for (int j = 0; j < coords.J; j++)
		{
			if (IsBoardCell(coords.I, j))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The piece lying over a back item, such as a jar.
	/// </summary>
	public BaseItem GetMainFieldItem(BaseItem backItem)
	{
		return _mainField[backItem.Coords.I, backItem.Coords.J];
	}

	/// <summary>
	/// The back item lying under a piece, such as a box.
	/// </summary>
	public BaseItem GetBackFieldItem(BaseItem mainItem)
	{
		return _backField[mainItem.Coords.I, mainItem.Coords.J];
	}

	/// <summary>
	/// Adds the pieces of one random colour to items and returns how many were added.
	/// </summary>
	public int GetRandomColorItems(List<BaseItem> items)
	{
		List<ItemType> colors = FieldGenerator.GetAvailableFishColors();
		if (colors.Count == 0)
		{
			return 0;
		}
		return AddColorItems(colors[Random.Range(0, colors.Count)], items);
	}

	/// <summary>
	/// Adds the tiles of this colour that can match and are not in items yet; returns how many.
	/// </summary>
	int AddColorItems(ItemType color, List<BaseItem> items)
	{
		int count = 0;
		foreach (BaseItem item in _mainField)
		{
			if (GetMatchColor(item) == color && !items.Contains(item))
			{
				items.Add(item);
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Counts a destroyed tile; the generators and the down items are paced by this count.
	/// </summary>
	public void CountDownItem()
	{
		_destroyedTiles++;
	}

	public void ReportDownItemDestroyed()
	{
		_levelData.DownItemGeneration.OnFieldDownItems--;
	}

	public void OnOilDamaged()
	{
		_isOilDamaged = true;
	}

	public void OnBossDamaged()
	{
		_isBossDamaged = true;
	}

	public void RemoveYeti(Yeti yeti)
	{
		_yetis.Remove(yeti);
	}

	/// <summary>
	/// The hoop flies to the picked item; the board waits until it has struck and settled.
	/// </summary>
	public void PrepareHoop(SelectableItem item, Tail tail)
	{
		_isStepRunning = true;
		_tail = tail;
	}

	/// <summary>
	/// The hoop strikes: the piece in its cell is destroyed (a colour bomb takes the tiles of a
	/// random colour with it).
	/// </summary>
	public void UseHoop(SelectableItem item)
	{
		List<BaseItem> items = new List<BaseItem>();
		_destroyer.GetSingleAndRun(item.Coords, items);
		_destroyer.PrepareDestroySequence(items, _tail.OnTileDestroyed);
		_destroyer.DamageAllItemsInSequence();
	}

	public void EndHoop()
	{
		EndDestroySequence();
	}

	/// <summary>
	/// Returns the items the dolphin will hit, in order: the column from the top (up to a
	/// diamond), then the tiles of a random colour for a colour bomb in it.
	/// </summary>
	public List<BaseItem> UseMagicWand(ItemCoords coords, MagicWand wand)
	{
		_isStepRunning = true;
		List<BaseItem> items = new List<BaseItem>();
		_destroyer.GetVerticalAndRun(coords, items);
		_destroyer.PrepareDestroySequence(items, wand.OnTilesDestroyed);
		return items;
	}

	public void ReportDolphinCollides(BaseItem item)
	{
		_destroyer.DamageItemInSequence(item);
	}

	public void ReportDolphinFinished()
	{
		EndDestroySequence();
	}

	/// <summary>
	/// The tornado spins while the tiles are mixed, as a board with no move is; onEnd runs when it
	/// is gone.
	/// </summary>
	public void UseTornado(Action onEnd)
	{
		_isStepRunning = true;
		Tornado.Activate(onEnd);
		Mix();
	}

	/// <summary>
	/// The hand has carried the first tile to the second: the two change places whether they make a
	/// line or not. Only the second slides; the hand puts the first down.
	/// </summary>
	public void OnHandSelection(SelectableItem first, SelectableItem second, Hand hand)
	{
		_movedItems = new List<BaseItem>();
		ExchangeCells(first, second);
		_moveController.Prepare();
		_moveController.AddItemToMove(new MoveInfo(second as MovingItem, second.Coords));
		_moveController.StartMove(hand.OnTileDestroyed);
	}

	/// <summary>
	/// Input waits while the hand flies.
	/// </summary>
	public void ReportHandAnimationStart()
	{
		_isStepRunning = true;
	}

	public void ReportHandAnimationEnd()
	{
		_isStepRunning = false;
	}

	/// <summary>
	/// Lines the hand made are destroyed as a move's are, but no move is counted.
	/// </summary>
	public void EndHand()
	{
		ComboInfoContainer combos = FindCombos();
		if (combos.IsHasCombos())
		{
			_cascade = 0;
			DestroyCombos(combos);
		}
		else
		{
			OnBoardStill();
		}
	}

	/// <summary>
	/// Returns the items the dragon will damage, one for each of its flames, picked at random among
	/// the pieces a line can take; onAllDestroyed runs once they are gone.
	/// </summary>
	public List<BaseItem> UseDragon(Action onAllDestroyed)
	{
		_isStepRunning = true;
		List<BaseItem> items = new List<BaseItem>();
		foreach (BaseItem item in _mainField)
		{
			if (item != null && _destroyer.IsCanTakeInLine(item.Coords))
			{
				items.Add(item);
			}
		}
		while (items.Count > BonusesController.Dragon.Particles.Length)
		{
			items.RemoveAt(Random.Range(0, items.Count));
		}
		_destroyer.PrepareDestroySequence(items, onAllDestroyed);
		return items;
	}

	public void ReportDragonItemDamaged(BaseItem item)
	{
		_destroyer.DamageItemInSequence(item);
	}

	public void EndDragonSequence()
	{
		EndDestroySequence();
	}
}
