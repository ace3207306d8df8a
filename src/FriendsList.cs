/*
 * Presents social profiles as a searchable, paged grid of pooled FriendElement objects with
 * per-entry selection. InitImpl loads and cleans the profile list, then FindFriends narrows it by
 * name and resets selection. It then drives SetElementsCount for layout and visibility,
 * SetCurrentPage for the offset and navigation buttons, and RefreshList to bind profiles to
 * elements. _selected is indexed in parallel with _friends, and Uids listed in _filter are marked
 * filtered and left out of select-all and the total count. Search text arrives through the input
 * field's end-edit event and through polling in Update, and OnSelectedChange fires after selection
 * changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public enum FriendsListType
{
	AppFriends,
	InvitableFriends,
    FakeFriends,
}

public class FriendsList : MonoBehaviour
{
    /// <summary>
    /// Chooses the profile source in LoadFriendsList; it is read only while loading, so Init is the
    /// way to switch it and reload.
    /// </summary>
    public FriendsListType FriendsType;

    public tk2dUIItem SelectAll;
    public GameObject SelectedAllIcon;
    public TextMeshController SelectedCountText;

    public tk2dUIItem PrevButton;
    public tk2dUIItem NextButton;

    public UnityEngine.UI.InputField InputField;
    /// <summary>
    /// Seconds Update waits after the last accepted search before it starts comparing the input
    /// text again.
    /// </summary>
    public float SearchUpdateDelay = 0.5f;

    public GameObject NotFoundText;

	public bool RandomizeFriendsList;
    /// <summary>
    /// When false, layout only toggles element visibility and elements keep their scene positions.
    /// </summary>
    public bool ChangeElementsPosition;
    public Vector3 StartPosition;
    public float ElementOffset = 128.0f;

    /// <summary>
    /// Fixed pool of display elements; its length caps how many results are visible at once,
    /// independent of ElementsPerPage.
    /// </summary>
    public FriendElement[] Elements;
    /// <summary>
    /// ElementsPerPage and ElementsPerRow are divisors in the paging and layout math and must be
    /// positive.
    /// </summary>
    public int ElementsPerPage = 6;
    public int ElementsPerRow = 6;

    /// <summary>
    /// Number of entries in the current search result, followed by the _friends index bound to the
    /// first visible element.
    /// </summary>
    private int _elementsCount = 0;
    private int _elementsOffset = 0;

    private int _pagesCount = 0;
    private int _currentPage = 0;

    private Vector2 _startPosition;

    /// <summary>
    /// _friendsList holds every loaded profile; _friends is the current search result and is the
    /// same list instance when the search is empty.
    /// </summary>
    private List<SocialProfile> _friendsList;
    private List<SocialProfile> _friends;

    /// <summary>
    /// Selection flags parallel to _friends by index; recreated, all false, on every search.
    /// </summary>
    private bool[] _selected;
    private bool _selectedAll;

    /// <summary>
    /// Seconds since the last accepted search; reset only when the search text changes.
    /// </summary>
    private float _timer;
    private string _lastFindText;

    /// <summary>
    /// Uids shown as filtered; select-all skips them, the all-selected check ignores them, and
    /// RefreshSelectedText leaves them out of the total.
    /// </summary>
    private List<string> _filter;

    /// <summary>
    /// When set, Start does nothing and the owner must call Init.
    /// </summary>
    [SerializeField]
    private bool _initManually;

    public event Action OnSelectedChange;

    protected void Start()
    {
        if (!_initManually) {
            InitImpl();
        }
    }

    public void Init(FriendsListType type)
    {
        FriendsType = type;
        InitImpl();
    }

    private void InitImpl()
    {
        // Clearing the remembered text and the field together means Update's polling sees no
        // change until the user types.
        _lastFindText = string.Empty;
        InputField.text = _lastFindText;

        // A list set through AddFilter before Init is kept; a new one is created only when none
        // exists.
        if (_filter == null) {
            _filter = new List<string>();
        }

        _timer = 0.0f;
        _startPosition = Vector2.zero;

        // A fresh event replaces any listeners from an earlier Init, so repeated Init calls do not
        // stack OnFindFriends.
        InputField.onEndEdit = new UnityEngine.UI.InputField.SubmitEvent();
        InputField.onEndEdit.AddListener(OnFindFriends);

        SelectedAllIcon.gameObject.SetActive(false);
        NotFoundText.SetActive(false);

        // Must run before FindFriends, which reads _friendsList.
        LoadFriendsList();

        SetElementsCount(0);
        FindFriends(string.Empty);
    }

    /// <summary>
    /// The list is stored by reference, so the caller's later changes show up at the next refresh;
    /// a FakeFriends load replaces it.
    /// </summary>
    public void AddFilter(List<string> filter)
    {
        _filter = filter;
    }

    protected void OnEnable()
    {
        SelectAll.OnClickUIItem += OnSelectAllClick;

        PrevButton.OnClickUIItem += OnPrevButtonClick;
        NextButton.OnClickUIItem += OnNextButtonClick;

        // Elements without a SelectButton get no click handler; OnDisable removes handlers from
        // the same set.
        for (int i = 0; i < Elements.Length; i++) {
            if (Elements[i].SelectButton != null) {
                Elements[i].SelectButton.OnClickUIItem += OnFriendElementClick;
            }
        }
    }

    protected void OnDisable()
    {
        SelectAll.OnClickUIItem -= OnSelectAllClick;

        PrevButton.OnClickUIItem -= OnPrevButtonClick;
        NextButton.OnClickUIItem -= OnNextButtonClick;

        for (int i = 0; i < Elements.Length; i++) {
            if (Elements[i].SelectButton != null) {
                Elements[i].SelectButton.OnClickUIItem -= OnFriendElementClick;
            }
        }
    }

    private void OnPrevButtonClick(tk2dUIItem sender)
    {
        SetCurrentPage(_currentPage - 1);
    }

    private void OnNextButtonClick(tk2dUIItem sender)
    {
        SetCurrentPage(_currentPage + 1);
    }

    public void SetElementsCount(int value)
    {
        _elementsCount = value;
        // Pages are rounded up: 15 entries at 6 per page give 2 full pages plus 1 partial, so 3.
        _pagesCount = _elementsCount / ElementsPerPage;
        if (_elementsCount % ElementsPerPage > 0) {
            _pagesCount++;
        }


        // Paging restarts at the first page; SetCurrentPage still has to run to update the
        // navigation buttons and bind data.
        _elementsOffset = 0;
        _currentPage = 0;

        NotFoundText.SetActive(_elementsCount <= 0);

        // Never more than the pool size; rowLength is then the width of the first row.
        int visibleCount = _elementsCount > Elements.Length ? Elements.Length : _elementsCount;
        // rows counts rows in the pool, not in the result, and only decides the vertical centering
        // below.
        int rows = Elements.Length / ElementsPerRow;
        int rowLength = visibleCount > ElementsPerRow ? ElementsPerRow : visibleCount;

        Vector3 offset = new Vector3(0, 0, 0);

        // Centers the first row on x = 0. With ElementOffset 128, four items start at -64 - 128 =
        // -192 and sit at -192, -64, 64 and 192. Three items start at -128 and sit at -128, 0 and
        // 128.
        float x = 0f;
        if (rowLength % 2 == 0) {
            x -= ElementOffset / 2;
            x -= (rowLength / 2 - 1) * ElementOffset;
        }
        else {
            x -= (rowLength / 2) * ElementOffset;
        }

        // When the pool has several rows but the results fit in one, that row moves down half a
        // step.
        if (rows > 1 && visibleCount <= rowLength) {
            offset.y -= ElementOffset / 2;
        }

        int current = 0;
        offset.x = x;
        for (int i = 0; i < Elements.Length; i++)
        {
            if (i < visibleCount) {
                // Starts a new row once the current one is full, and a short final row is
                // re-centered for its own count. With 9 entries and 6 per row, the remainder at i
                // = 6 is 3, so that row starts at -128.
                if (current >= rowLength) {
                    if (_elementsCount - current < rowLength) {
                        int countLast = _elementsCount - current;
                        x = 0;
                        if (countLast % 2 == 0) {
                            x -= ElementOffset / 2;
                            x -= (countLast / 2 - 1) * ElementOffset;
                        }
                        else {
                            x -= (countLast / 2) * ElementOffset;
                        }
                    }
                    offset.x = x;
                    // Each later row goes one ElementOffset below the row before; only the first
                    // row may carry the half-step shift.
                    offset.y -= ElementOffset;
                    current = 0;
                }

                if (ChangeElementsPosition) {
                    Elements[i].transform.localPosition = StartPosition + offset;
                }
                Elements[i].gameObject.SetActive(true);

                offset.x += ElementOffset;
            }
            else {
                // Pool elements past the result count are hidden, and RefreshList skips them
                // through activeSelf.
                Elements[i].gameObject.SetActive(false);
            }

            current++;
        }
    }

    public void SetCurrentPage(int index)
    {
        // Indexes outside the page range are ignored. With zero pages only index 0 passes, which
        // hides both buttons.
        if (index < 0 || (index >= _pagesCount && _pagesCount > 0)) {
            return;
        }

        _elementsOffset = index * ElementsPerPage;
        // The last page is pulled back so it is full. With 15 entries, 6 per page and page 2, the
        // offset is 12; 12 + 6 exceeds 15 by 3, so the offset becomes 9 and the page shows from
        // entry 9.
        if (_elementsCount > ElementsPerPage && _elementsOffset + ElementsPerPage > _elementsCount) {
            _elementsOffset -= (_elementsOffset + ElementsPerPage) - _elementsCount;
        }

        _currentPage = index;

        PrevButton.gameObject.SetActive(_currentPage > 0);
        NextButton.gameObject.SetActive(_currentPage + 1 < _pagesCount);

        RefreshList();
    }

	private void LoadFriendsList()
	{
		List<SocialProfile> source = null;
		// Social lists come from the app's SocialWorker; FakeFriends uses the built-in set below.
		if(this.FriendsType == FriendsListType.AppFriends)
		{
            source = AppController.GetInstance().SocialWorker.GetAppFriends();
		}
		else if(this.FriendsType == FriendsListType.InvitableFriends)
		{
            source = AppController.GetInstance().SocialWorker.GetInvitableFriends();
		}
        else if (this.FriendsType == FriendsListType.FakeFriends) {
            source = GetFakeFriends();
        }

        List<SocialProfile> filteredList = new List<SocialProfile>();
        // FriendsType must match one of the three branches; otherwise source stays null and this
        // loop throws.
        for (int i = 0; i < source.Count; i++) {
            // Profiles with an empty Name are dropped; Name is read without a null check, so every
            // source profile needs one.
            if (source[i].Name.Length > 0) {
                filteredList.Add(source[i]);
            }
        }
        
        if (RandomizeFriendsList == true) {
            // Random picks from the shrinking list give a random permutation, drawn once per load.
            _friendsList = new List<SocialProfile>();

            int cnt = filteredList.Count;
            for (int i = 0; i < cnt; i++) {
                // The int Range excludes its upper bound, so any remaining item may be picked.
                int index = UnityEngine.Random.Range(0, filteredList.Count);
                if (filteredList[index].Name.Length > 0 || filteredList[index].FirstName.Length > 0) {
                    _friendsList.Add(filteredList[index]);
                }
                filteredList.RemoveAt(index);
            }
        }
        else {
            _friendsList = filteredList;
        }
        
	}

    public void FindFriends(string find)
    {
        // Matching is a lowercase substring test on Name. An empty string keeps everything and
        // shares _friendsList rather than copying it; find must not be null.
        if (find.Length > 0) {
            _friends = new List<SocialProfile>();

            find = find.ToLower();
            for (int i = 0; i < _friendsList.Count; i++) {
                if (_friendsList[i].Name.ToLower().IndexOf(find) >= 0) {
                    _friends.Add(_friendsList[i]);
                }
            }
        }
        else {
            _friends = _friendsList;
        }

        // Selection is reset with each search because its indexes refer to the new result.
        _selected = new bool[_friends.Count];

        SetElementsCount(_friends.Count);

        // SetCurrentPage(0) already binds profiles, and the RefreshList call after it binds them
        // again.
        SetCurrentPage(0);
        RefreshList(true);

        // Toggles select-all from the cleared state. When _selectedAll was false, every
        // non-filtered result ends up selected; when it was true, everything stays cleared.
        OnSelectAllClick(null);
    }

    public void RefreshList(bool refreshUser = true)
    {
        // Nothing is bound when there are no results; hidden elements keep their last data.
        if (_elementsCount <= 0) {
            return;
        }

        // Walks visible elements in pool order and binds consecutive results from _elementsOffset.
        // With refreshUser false, only the filtered and checked marks are updated, which is what
        // SetSelectAll needs.
        int friendIndex = _elementsOffset;
        for (int i = 0; i < Elements.Length; i++) {
            if (Elements[i].gameObject.activeSelf && friendIndex < _friends.Count) {
                if (_filter.Contains(_friends[friendIndex].Uid)) {
                    Elements[i].SetFiltered(true);
                }
                else {
                    Elements[i].SetFiltered(false);
                }

                if (refreshUser) {
                    Elements[i].SetUser(_friends[friendIndex]);
                }

                Elements[i].SetChecked(_selected[friendIndex]);

                friendIndex++;
            }
        }
    }

    private void OnFriendElementClick(tk2dUIItem sender)
    {
        // The profile is found by the element's user id rather than its pool position, so the
        // mapping holds on any page.
        FriendElement element = sender.GetComponent<FriendElement>();

        int index = -1;
        for (int i = 0; i < _friends.Count; i++) {
            if (_friends[i].Uid == element.GetUserId()) {
                index = i;
                break;
            }
        }

        // An element whose user is not in the current result is ignored.
        if (index < 0) {
            return;
        }

        // Any matching entry is toggled here, filtered or not.
        _selected[index] = !_selected[index];
        element.SetChecked(_selected[index]);

        // Select-all is true only when every entry is selected, filtered ones left out as in
        // SetSelectAll.
        _selectedAll = true;
        for (int i = 0; i < _selected.Length; i++) {
            if (!_selected[i] && !_filter.Contains(_friends[i].Uid)) {
                _selectedAll = false;
            }
        }

        SelectedAllIcon.gameObject.SetActive(_selectedAll);

        RefreshSelectedText();

        if (OnSelectedChange != null) {
            OnSelectedChange();
        }
    }

    public bool IsSelectedAll()
    {
        return _selectedAll;
    }

    public void SetSelectAll(bool selected)
    {
        // Filtered entries keep their current flag.
        for (int i = 0; i < _selected.Length; i++) {
            if (!_filter.Contains(_friends[i].Uid)) {
                _selected[i] = selected;
            }
        }

        RefreshList(false);

        _selectedAll = selected;
        SelectedAllIcon.gameObject.SetActive(_selectedAll);

        RefreshSelectedText();
    }

    private void OnSelectAllClick(tk2dUIItem sender)
    {
        // The sender is unused, which lets FindFriends call this with null.
        SetSelectAll(!IsSelectedAll());

        if (OnSelectedChange != null) {
            OnSelectedChange();
        }
    }

    /// <summary>
    /// Returns selected profiles from the current search result in result order, including filtered
    /// ones whose flag is set.
    /// </summary>
    public List<SocialProfile> GetSelectedItems()
    {
        List<SocialProfile> items = new List<SocialProfile>();

        for (int i = 0; i < _selected.Length; i++) {
            if (!_selected[i]) {
                continue;
            }

            items.Add(_friends[i]);
        }

        return items;
    }

    /// <summary>
    /// Counts set flags over the current result, filtered entries included.
    /// </summary>
    public int GetSelectedCount()
    {
        int count = 0;

        for (int i = 0; i < _selected.Length; i++) {
            if (!_selected[i]) {
                continue;
            }

            count++;
        }

        return count;
    }


    public void Update()
    {
        // _timer is never negative here, so this runs every frame. Once SearchUpdateDelay has
        // passed since the last accepted search, the field is checked each frame until its text
        // changes, which resets the timer.
        if (_timer >= 0) {
            _timer += Time.deltaTime;
            if (_timer >= SearchUpdateDelay) {
                OnFindFriends(InputField.text);
            }
        }
    }

    protected void OnFindFriends(string text)
    {
        // Compares the field's text, not the argument, against the last search, so the end-edit
        // event and Update's polling share one change check.
        if (InputField.text != _lastFindText) {
            _timer = 0.0f;
            _lastFindText = InputField.text;
            FindFriends(text);

            // After a text-driven search, every non-filtered result is selected, whatever the
            // toggle in FindFriends left.
            SetSelectAll(true);

            if (OnSelectedChange != null) {
                OnSelectedChange();
            }
        }
    }

    public void RefreshSelectedText()
    {
        // The selected count goes into {0} and the total into {1}; a GUILocalizedText on the label
        // supplies its localized format instead.
        string selectedStr = "{0}/{1}";
        GUILocalizedText locText = SelectedCountText.GetComponent<GUILocalizedText>();
        if (locText != null) {
            selectedStr = LangManager.GetText(locText.Element);
        }
        // The total leaves out filtered results: 15 results with one Uid in _filter give 14. A Uid
        // listed twice in _filter is subtracted twice.
        int count = _friends.Count;
        foreach (string filter in _filter) {
            foreach (SocialProfile prof in _friends) {
                if (prof.Uid == filter) {
                        count--;
                }
            }
        }
        SelectedCountText.Text = string.Format(selectedStr, GetSelectedCount(), count);
        SelectedCountText.Commit();
    }

    /// <summary>
    /// Builds a fixed set of fifteen profiles with distinct Uids. It also replaces _filter with a
    /// list holding the second profile's Uid, so that profile shows as filtered and any filter from
    /// AddFilter is lost.
    /// </summary>
    private List<SocialProfile> GetFakeFriends()
    {
        List<SocialProfile> friends = new List<SocialProfile>();

        SocialProfile profile = new SocialProfile();
        profile.FirstName = "Marek";
        profile.LastName = "Ivarsen";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/01.jpg";
        profile.Uid = "1125569980";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Олег";
        profile.LastName = "Иварсен";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/02.jpg";
        profile.Uid = "1125569981";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Глеб";
        profile.LastName = "Рябов";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/03.jpg";
        profile.Uid = "1125569982";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Игорь";
        profile.LastName = "Лапин";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/04.jpg";
        profile.Uid = "1125569983";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Тимур";
        profile.LastName = "Зотов";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/05.jpg";
        profile.Uid = "1125569984";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Виктор";
        profile.LastName = "Осипов";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/06.jpg";
        profile.Uid = "1125569985";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Олег";
        profile.LastName = "Белов";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/07.jpg";
        profile.Uid = "1125569986";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Игорь";
        profile.LastName = "Гусев";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/08.jpg";
        profile.Uid = "1125569987";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Артём";
        profile.LastName = "Котов";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/09.jpg";
        profile.Uid = "11255699801";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Артём";
        profile.LastName = "Носов";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/10.jpg";
        profile.Uid = "11255699802";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Кирилл";
        profile.LastName = "Фомин";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/11.jpg";
        profile.Uid = "1125569988";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Лена";
        profile.LastName = "Титова";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/12.jpg";
        profile.Uid = "1125569989";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Степан";
        profile.LastName = "Жуков";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/13.jpg";
        profile.Uid = "1125569990";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Нина";
        profile.LastName = "Орлова";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/14.jpg";
        profile.Uid = "1125569991";
        friends.Add(profile);

        profile = new SocialProfile();
        profile.FirstName = "Ольга";
        profile.LastName = "Петровна";
        profile.Name = profile.FirstName + " " + profile.LastName;
        profile.PictureUrl = "http://images.example/avatars/15.jpg";
        profile.Uid = "1125569992";
        friends.Add(profile);
        _filter = new List<string>() { "1125569981" };

        return friends;
    }

}
