/*
 * Builds and runs a two-tab extras menu where the player picks a board and a name set, each listed
 * from price tables on the shared model. invalidateBoards and invalidateNames rebuild the item
 * lists from those tables. They mark items locked unless a PlayerPrefs flag for their key is set,
 * and they scroll to the current choice. A click on an unlocked item selects it. A click on a
 * locked item checks coins, refreshes the balance from the server, asks for confirmation and posts
 * a charge, after which onChargeComplete selects the remembered item. The shared waitingResponse
 * flag blocks further clicks while a request is pending.
 */
using System;
using System.Collections.Generic;
using Elnovex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UIWidgets;

internal class BoardsMenuMono : MonoBehaviour
{
    ModelLocator _model = ModelLocator.getInstance();
    public GameObject closeImage = null;
    GameObject boardsHolder = null;
    GameObject namesHolder = null;
    /// <summary>
    /// Set while a coin refresh or charge request is out, and both click handlers return at once
    /// while it is true. The callbacks, onClose and each list rebuild clear it.
    /// </summary>
    bool waitingResponse = false;
    /// <summary>
    /// Id of the item a pending charge pays for. charge sends _selectedBoard when it is non-empty
    /// and _selectedName otherwise, and onChargeComplete uses the same precedence, so the click
    /// handlers clear the other one before charging.
    /// </summary>
    string _selectedBoard = string.Empty;
    string _selectedName = string.Empty;
    /// <summary>
    /// When true, locked items cannot be bought here and a popup sends the player to the online
    /// menu instead.
    /// </summary>
    public bool isAnonymousUser = true;
    /// <summary>
    /// Invoked when the player lacks coins for a locked item. If the cached balance was already too
    /// low, this menu hides itself before the call.
    /// </summary>
    public Action coinsMenuCallback;
    // Use this for initialization
    void Start()
    {
        // Clicking the close image hides the menu through onClose.
        Utils.addEventListener(closeImage.GetComponent<Image>(), onClose, EventTriggerType.PointerClick);


        boardsHolder = transform.Find("TabsIcons/Tab1/Content/HolderImage").gameObject;
        namesHolder = transform.Find("TabsIcons/Tab2/NamesContent/HolderImage").gameObject;

        transform.Find("Text").GetComponent<Text>().text = Texts.inst.get("EXTRAS");
        // Any exception while naming the tabs is swallowed, so a missing tab component leaves the
        // default labels and the lists are still built.
        try {
            TabIcons[] tabs = transform.Find("TabsIcons").GetComponent<TabsIcons>().TabObjects;
            tabs[0].Name = Texts.inst.get("BOARD");
            tabs[1].Name = Texts.inst.get("COUNTRIES / CITIES");
        }catch(Exception){}


        invalidateBoards();
        invalidateNames();
    }

    void invalidateBoards()
    {
        // The holder is looked up in Start, so a call before Start does nothing.
        if (boardsHolder == null)
            return;

        // Old items are removed before rebuilding. Destroy is deferred to the end of the frame.
        foreach(Transform child in boardsHolder.transform) {
            GameObject.Destroy(child.gameObject);
        }

        waitingResponse = false;

        GameObject item = null;
        int selectedIndex = 0;
        int cnt = 0;
        // One item is built per board id in the model's price table, in dictionary order. The
        // item's GameObject name is the board id, and selectBoard later matches children by that
        // name.
        foreach (KeyValuePair<string, int> board in _model.boardPrices)
        {
            item = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/BoardMenuItem"));
            item.name = board.Key;
            item.GetComponent<BoardItemMono>().boardID = item.name;
            item.GetComponent<BoardItemMono>().onBoardItemClick = onBoardItemClick;

            // A board counts as unlocked once PlayerPrefs holds a non-zero int under its id, which
            // selectBoard writes as 1; "regular" is always unlocked.
            bool isLocked = PlayerPrefs.GetInt(item.name, 0) == 0 && item.name != "regular";

            item.transform.Find("SelectedIcon").gameObject.SetActive(item.name == _model.gameType);
            item.transform.Find("MapImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/boards/" + board.Key);
            // The lock overlay shows only when in-app purchases are enabled, though the price text
            // is filled for every locked board.
            item.transform.Find("LockedImage").gameObject.SetActive(isLocked && Config.ENABLE_IAP);
            if (isLocked) {
                item.transform.Find("LockedImage/PriceImage/Text").GetComponent<Text>().text = board.Value + "";
            }

            if (item.name == _model.gameType) {
                selectedIndex = cnt;
            }

            item.transform.SetParent(boardsHolder.transform, false);

            cnt++;
        }


        ScrollRect scroll = transform.Find("TabsIcons/Tab1/Content").GetComponent<ScrollRect>();
        // Scrolls so the selected item is roughly in view. With 4 boards and the current one at
        // index 2, the position is 0.25 * 2 = 0.5. Index 0 or an empty table resets to the left
        // edge.
        if (selectedIndex > 0 && _model.boardPrices.Count > 0) {
            float pos = 1f / _model.boardPrices.Count;
            scroll.horizontalNormalizedPosition = pos * selectedIndex;
        }else{
            scroll.horizontalNormalizedPosition = 0;
        }
    }

    void invalidateNames()
    {
        if (namesHolder == null)
            return;

        foreach(Transform child in namesHolder.transform) {
            GameObject.Destroy(child.gameObject);
        }

        waitingResponse = false;

        GameObject item = null;
        int selectedIndex = 0;
        int cnt = 0;


        // Maps name-set ids to language codes. If the current language matches one, the table is
        // reordered with "world" first, the matching set second and the rest in their old order;
        // with "RU" that gives world, russia, then the others.
        Dictionary<string, string> nameLangsMap = new Dictionary<string, string>();
        nameLangsMap.Add("china", "ZH");
        nameLangsMap.Add("indonesia", "ID");
        nameLangsMap.Add("india", "HI");
        nameLangsMap.Add("russia", "RU");
        nameLangsMap.Add("germany", "DE");
        nameLangsMap.Add("usa", "EN");
        foreach(KeyValuePair<string,string> langEntry in nameLangsMap)
        {
            if (langEntry.Value == Texts.inst.lang) {
                Dictionary<string, int> newPrices = new Dictionary<string, int>();
                // The reordered table always gives "world" a price of 0. The lookup on the next
                // line throws if the matched key is not in namePrices.
                newPrices.Add("world", 0);
                newPrices.Add(langEntry.Key, _model.namePrices[langEntry.Key]);

                foreach(KeyValuePair<string,int> entry in _model.namePrices) {
                    if (entry.Key != langEntry.Key && entry.Key != "world")
                        newPrices.Add(entry.Key, entry.Value);
                }

                // The model's table itself is replaced, so the new order persists for later
                // rebuilds.
                _model.namePrices = newPrices;
                break;
            }
        }

        foreach (KeyValuePair<string, int> name in _model.namePrices)
        {
            item = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/BoardMenuItem"));
            item.name = name.Key;
            item.GetComponent<BoardItemMono>().boardID = item.name;
            item.GetComponent<BoardItemMono>().onBoardItemClick = onNameItemClick;

            // "world" and the empty id are always unlocked. Any other name stays locked until
            // PlayerPrefs holds a non-zero int under it.
            bool isLocked = item.name != "world" && item.name != string.Empty && PlayerPrefs.GetInt(item.name, 0) == 0;

            item.transform.Find("SelectedIcon").gameObject.SetActive(item.name == _model.nameType);
            item.transform.Find("MapImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/names/" + name.Key);
            item.transform.Find("LockedImage").gameObject.SetActive(isLocked && Config.ENABLE_IAP);
            if (isLocked) {
                item.transform.Find("LockedImage/PriceImage/Text").GetComponent<Text>().text = name.Value + "";
            }

            if (item.name == _model.nameType) {
                selectedIndex = cnt;
            }

            item.transform.SetParent(namesHolder.transform, false);

            cnt++;
        }

        // Same scroll placement as the boards tab, computed over the names table.
        ScrollRect scroll = transform.Find("TabsIcons/Tab2/NamesContent").GetComponent<ScrollRect>();
        if (selectedIndex > 0 && _model.namePrices.Count > 0) {
            float pos = 1f / _model.namePrices.Count;
            scroll.horizontalNormalizedPosition = pos * selectedIndex;
        }else{
            scroll.horizontalNormalizedPosition = 0;
        }
    }

    /// <summary>
    /// Rebuilds both lists so lock states, prices and the current selection reflect changes made
    /// since the menu was last open.
    /// </summary>
    public void show()
    {
        invalidateBoards();
        invalidateNames();
    }

    void onNameItemClick(string nameID)
    {
        // With purchases disabled every name is available. Otherwise a name needs the PlayerPrefs
        // unlock flag or must be one of the free ids.
        bool isNameAvailable = !Config.ENABLE_IAP || PlayerPrefs.GetInt(nameID, 0) == 1 || nameID == "world" || nameID == string.Empty;
        if (waitingResponse)
            return;

        // The price is 0 when purchases are off or the id has no price entry.
        int namePrice = (!Config.ENABLE_IAP || !_model.namePrices.ContainsKey(nameID)) ? 0 : _model.namePrices[nameID];
        // Available names still go through a confirmation popup, where button index 0 is Yes.
        if (isNameAvailable) {
            PopupManager.instance.ShowPopup(Texts.inst.get("Are you sure ?"),
            Texts.inst.get("Yes"), Texts.inst.get("No"), (int buttonIndex) => {
                if (buttonIndex == 0) {
                    selectName(nameID);
                }
            });

        }else{
            // A logged-in player whose cached balance is short goes straight to the coins menu,
            // and this menu hides first.
            if (_model.numCoins < namePrice && !(isAnonymousUser)) {
                this.gameObject.SetActive(false);
                Debug.Log ("Opening coins..");
                if (coinsMenuCallback != null)
                    coinsMenuCallback.Invoke();
            } else {
                if (isAnonymousUser) {
                    Debug.Log ("Please go to online menu");
                    PopupManager.instance.ShowPopup(Texts.inst.get("To purchase this board, please go back to PLAY ONLINE menu"));
                    return;
                }
                // The cached balance may be out of date, so the server balance is fetched and
                // checked again before any charge.
                if (_model.numCoins >= namePrice && !(isAnonymousUser)) {
                    waitingResponse = true;
                    Utils.trace("INITIATE COIN REFRESH");
                    _model.refreshCoins((int numCoins)=> {
                        waitingResponse = false;

                        // If the refreshed balance is still short, the coins menu opens but this
                        // menu stays visible.
                        if (numCoins >= namePrice) {
                            if (Config.ENABLE_IAP) {
                                PopupManager.instance.ShowPopup(Texts.inst.get("Are you sure ?"),
                                Texts.inst.get("Yes"), Texts.inst.get("No"), (int buttonIndex) => {
                                    if (buttonIndex == 0) {
                                        // The pending target is recorded only after Yes, right
                                        // before charge reads it.
                                        _selectedName = nameID;
                                        _selectedBoard = string.Empty;
                                        Utils.trace("INITIATE CHARGE");
                                        charge(namePrice);
                                    }
                                });
                            }else{
                                _selectedName = nameID;
                                _selectedBoard = string.Empty;
                                selectName(nameID);
                            }
                        }else{
                            Debug.Log ("Opening coins..");
                            if (coinsMenuCallback != null)
                                coinsMenuCallback.Invoke();
                        }
                    });
                }
            }
        }
    }
    /// <summary>
    /// Works like onNameItemClick, except that an unlocked board is selected at once with no
    /// confirmation and "regular" is the free board.
    /// </summary>
    void onBoardItemClick(string boardID)
    {
        bool isBoardAvailable = !Config.ENABLE_IAP || PlayerPrefs.GetInt(boardID, 0) == 1 || boardID == "regular";
        if (waitingResponse)
            return;

        int boardPrice = (!Config.ENABLE_IAP || !_model.boardPrices.ContainsKey(boardID)) ? 0 : _model.boardPrices[boardID];
        if (isBoardAvailable) {
            selectBoard(boardID);
        }else{
            if (_model.numCoins < boardPrice && !(isAnonymousUser)) {
                this.gameObject.SetActive(false);
                Debug.Log ("Opening coins..");
                if (coinsMenuCallback != null)
                    coinsMenuCallback.Invoke();
            } else {
                if (isAnonymousUser) {
                    Debug.Log ("Please go to online menu");
                    PopupManager.instance.ShowPopup(Texts.inst.get("To purchase this board, please go back to PLAY ONLINE menu"));
                    return;
                }
                if (_model.numCoins >= boardPrice && !(isAnonymousUser)) {
                    waitingResponse = true;
                    _model.refreshCoins((int numCoins)=> {
                        waitingResponse = false;

                        if (numCoins >= boardPrice) {
                            _selectedName = boardID;
                            _selectedBoard = string.Empty;
                            if (Config.ENABLE_IAP) {
                                PopupManager.instance.ShowPopup(Texts.inst.get("Are you sure ?"),
                                Texts.inst.get("Yes"), Texts.inst.get("No"), (int buttonIndex) => {
                                    if (buttonIndex == 0) {
                                        Utils.trace("INITIATE CHARGE");
                                        // Overwrites the values set above, so charge sends the
                                        // board id as productID and onChargeComplete selects a
                                        // board.
                                        _selectedBoard = boardID;
                                        _selectedName = string.Empty;
                                        charge(boardPrice);
                                    }
                                });
                            }else{
                                _selectedBoard = boardID;
                                _selectedName = string.Empty;
                                selectBoard(boardID);
                            }
                        }else{
                            Debug.Log ("Opening coins..");
                            if (coinsMenuCallback != null)
                                coinsMenuCallback.Invoke();
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Posts the charge for the current user and the pending item id. waitingResponse stays set
    /// until one of the callbacks clears it.
    /// </summary>
    public void charge(int boardPrice)
    {
        WWWClient http = new WWWClient(this, Config.RELOAD_COINS_URL);
        http.AddData("userID", _model.selfPlayerInfo.id + "");
        http.AddData("charge", boardPrice + "");
        http.AddData("productID", _selectedBoard != string.Empty ? _selectedBoard : _selectedName);
        http.OnDone = onChargeComplete;
        http.Request();
        http.OnFail = onChargeFailed;
        http.OnDisposed = onChargeFailed;
        http.Timeout = 8;
        waitingResponse = true;
    }

    void onChargeComplete(WWW www)
    {
        waitingResponse = false;

        // The server's response body is parsed as the new coin balance.
        _model.numCoins = Utils.parseInt(www.text);
        // The board takes precedence, matching the productID choice in charge.
        if (_selectedBoard != string.Empty) {
            selectBoard(_selectedBoard);
        }else if (_selectedName != string.Empty) {
            selectName(_selectedName);
        }

        // Flags the lobby to refresh its coin display.
        LoggedLobbyScene.pendingCoinsUpdate = true;
    }

    /// <summary>
    /// Handles disposal of the request, and the overload below handles a failed request. Both clear
    /// the flag, show a retry popup and hide the menu.
    /// </summary>
    void onChargeFailed()
    {
        waitingResponse = false;
        PopupManager.instance.ShowPopup(Texts.inst.get("Sending failed. Please try again"));
        this.gameObject.SetActive(false);
    }

    void onChargeFailed(WWW www)
    {
        waitingResponse = false;
        PopupManager.instance.ShowPopup(Texts.inst.get("Sending failed. Please try again"));
        this.gameObject.SetActive(false);
    }

    public void selectBoard (string boardID)
    {
        // Setting the game type and writing the unlock flag makes the board current and keeps it
        // unlocked on this device.
        _model.gameType = boardID;
        PlayerPrefs.SetInt(boardID, 1);

        // Updates the existing items in place rather than rebuilding, and the chosen item never
        // shows the lock overlay.
        foreach(Transform child in boardsHolder.transform) {
            GameObject item = child.gameObject;
            item.transform.Find("SelectedIcon").gameObject.SetActive(item.name == boardID);
            bool isLocked = PlayerPrefs.GetInt(item.name, 0) == 0 && item.name != "regular";
            item.transform.Find("LockedImage").gameObject.SetActive(item.name != boardID && isLocked != false && Config.ENABLE_IAP);
        }
    }

    public void selectName (string nameID)
    {
        _model.nameType = nameID;
        PlayerPrefs.SetInt(nameID, 1);

        // The name choice is also stored under its own key, which boards do not get.
        PlayerPrefs.SetString("current_name_type", nameID);

        foreach(Transform child in namesHolder.transform) {
            GameObject item = child.gameObject;
            item.transform.Find("SelectedIcon").gameObject.SetActive(item.name == nameID);
            bool isLocked = item.name != "world" && item.name != string.Empty && PlayerPrefs.GetInt(item.name, 0) == 0;
            item.transform.Find("LockedImage").gameObject.SetActive(item.name != nameID && isLocked != false && Config.ENABLE_IAP);
        }
    }

    void onClose(Image img)
    {
        // Clearing the flag lets a reopened menu accept clicks even if a request never answered.
        waitingResponse = false;
        this.gameObject.SetActive(false);
    }
}
