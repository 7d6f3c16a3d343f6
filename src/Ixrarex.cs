/*
 * Collects gameplay and store analytics as key–value posts, queues them, and sends them through an
 * HTTP component on a scene object. When a send cannot start or its first callback runs, the queue
 * is written to an encrypted local file instead. A lazily created single instance restores that
 * file when it is constructed and listens for inventory removals. StartLevel opens a post in
 * current, the event handlers fill it during play, and FinishedLevel adds the score breakdowns,
 * queues the post and tries to send. The alreadySendingData flag allows only one send at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ixrarex {
    private static Ixrarex s_instance = null;

    public static Ixrarex Instance {
        get {
            // The instance is created on first access, so restoring the file and subscribing to
            // the inventory happen then and not at startup.
            if (s_instance == null) {
                s_instance = new Ixrarex();
            }

            return s_instance;
        }
    }

    public class Post {
        public string Url;
        public Dictionary<string, string> Data = new Dictionary<string, string>();
    }

    /// <summary>
    /// Largest number of posts the queue holds; once it is full, each new post pushes out the
    /// oldest one.
    /// </summary>
    const int MAX_PACKET_HISTORY = 200;

    const string FILE_NAME = "session.dat";
    const string SERVER_URL = "stats-server.example";

    /// <summary>
    /// Posts restored from the file without a "URL" field are sent to this address.
    /// </summary>
    string LEVEL_STATS_URL =  string.Format("http://{0}/api/v1/level_stats", SERVER_URL);
    string STORE_TRANSACTIONS_URL =  string.Format("http://{0}/api/v1/store_transactions", SERVER_URL);
        
    /// <summary>
    /// Posts waiting to be sent; this is the queue that is posted and that is saved to the file.
    /// </summary>
    System.Collections.Generic.Queue<Post> bufferedData = new System.Collections.Generic.Queue<Post>();
    /// <summary>
    /// The post being built. During a level it holds that level's stats; otherwise it is an empty
    /// or pack-level post.
    /// </summary>
    Post current = new Post();

    LevelPack currentPack = null;
    float levelStartTime;
    int coinsSpent = 0;
    int coinsPurchased = 0;

    /// <summary>
    /// Counts per lowercase item id, built from removal deltas in ItemConsumed and cleared at each
    /// StartLevel.
    /// </summary>
    public Dictionary<string, int> usedPowerups = new Dictionary<string, int>();
    System.Text.StringBuilder foundPowerups = new System.Text.StringBuilder();
    int nPowerupsFound = 0;

    System.Collections.Generic.Dictionary<string,int> spendings = new System.Collections.Generic.Dictionary<string, int>();

    string sequenceList = string.Empty;

    bool alreadySendingData = false;
    bool isConnectedToInternet = false;

    public Ixrarex() {
        Init();
        
        // Only removals are recorded; ItemAcquired has an empty body.
        Inventory.Instance.OnItemAdded += ItemAcquired;
        Inventory.Instance.OnItemRemoved += ItemConsumed;
    }

    string _getDataFilename() {
        return Application.persistentDataPath + "/" + FILE_NAME;
    }

    void AddPostToQueue(Post post) {
        // The oldest post is dropped before adding, so the count never goes above
        // MAX_PACKET_HISTORY.
        if(bufferedData.Count >= MAX_PACKET_HISTORY) {
            bufferedData.Dequeue();
        }

        bufferedData.Enqueue(post);
    }

    void Init() {
        string filePath = _getDataFilename();
        if(System.IO.File.Exists(filePath)) {
            WyrmTale.JSON json = new WyrmTale.JSON();
            string encryptedData = System.IO.File.ReadAllText(filePath);
            try {
                // If decryption throws (a file that is not Base64, or cut short), the saved file is
                // deleted and nothing is restored, so one bad file cannot block later saves.
                json.serialized = Garnodex.GameController.DecryptAndDecompressData(encryptedData);
            } catch(System.Exception) {
                System.IO.File.Delete(filePath);
                return;
            }

            WyrmTale.JSON[] posts = json.ToArray<WyrmTale.JSON>("posts");
            foreach(WyrmTale.JSON post in posts) {
                Post ixrarexPost = new Post();
                // Every field of the saved post, including "URL", is also copied into Data; a
                // field that is not a string is stored as null.
                if(post.fields.ContainsKey("URL")) {
                    ixrarexPost.Url = post.fields["URL"] as string;
                } else {
                    ixrarexPost.Url = LEVEL_STATS_URL;
                }

                foreach(System.Collections.Generic.KeyValuePair<string,object> data in post.fields) {
                    ixrarexPost.Data.Add(data.Key,data.Value as string);
                }

                AddPostToQueue(ixrarexPost);
            }
        }

        // Restored posts are sent right away when the device is reachable; the file is deleted
        // only through the onSuccess callback.
        if(_checkInternetConnection() && bufferedData.Count > 0) {
            System.Action onSuccess = delegate() {
                System.IO.File.Delete(_getDataFilename());
            };

            TrySendingDataToServer(onSuccess);
        }
    }

    void _dumpBufferedData() {
        // Clearing the flag here lets the next call to TrySendingDataToServer try again after a
        // dump.
        alreadySendingData = false;
        string filePath = _getDataFilename();

        WyrmTale.JSON json = new WyrmTale.JSON();
        System.Collections.Generic.List<WyrmTale.JSON> posts = new System.Collections.Generic.List<WyrmTale.JSON>();

        // Works on a copy, so bufferedData keeps its posts; the file holds a snapshot of the queue
        // and is fully overwritten.
        System.Collections.Generic.Queue<Post> temp = new System.Collections.Generic.Queue<Post>(bufferedData);
        while(temp.Count > 0) {
            Post p = temp.Dequeue();
            WyrmTale.JSON jsonPost = new WyrmTale.JSON();
            jsonPost["URL"] = p.Url;
            posts.Add(jsonPost);

            foreach(System.Collections.Generic.KeyValuePair<string, string> pair in p.Data) {
                jsonPost[pair.Key] = pair.Value;
            }
        }

        json["posts"] = posts.ToArray();

        //Writing
        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(filePath, false, System.Text.Encoding.ASCII)){
            sw.Write(Garnodex.GameController.EncryptAndCompressData(json.serialized));
            sw.Close();
        }
    }

    public bool SkipAnalytics { get; set;}

    public void StartPack(LevelPack pack) {
        currentPack = pack;
        
        // Every later level, finish and pack call returns early for this pack name, so no stats
        // are gathered for it.
        SkipAnalytics = (pack.PackName == "DevPack");
    }

    public void StartLevel(Level level) {
        if(SkipAnalytics) {
            return;
        }

        // A table left without FinishedLevel (quit to the selector) leaves its keys behind, so each
        // level starts a fresh Post; later calls keep writing into it until FinishedLevel enqueues it.
        current = new Post();
        Ixrarex.Post post = current;

        post.Url = LEVEL_STATS_URL;
        // Data.Add throws on a repeated key; this is why current is replaced just above.
        post.Data.Add("build_number", Garnodex.GameController.APP_VERSION.ToString());

        post.Data.Add("pack_uuid", currentPack.PackName);
        post.Data.Add("chapter", currentPack.ChapterId.ToString());
        post.Data.Add("position_in_chapter", currentPack.PositionInChapter.ToString());

        // A level without a Uuid is reported with the literal text "null".
        var uuid = level.Uuid ?? "null";

        post.Data.Add("level_uuid", uuid);
        post.Data.Add("position_in_pack", currentPack.CurrentLevel.ToString());

        post.Data.Add("player_uuid", Player.Uuid);
        post.Data.Add("player_name", Player.Name);
        post.Data.Add("player_device", SystemInfo.deviceModel);
        post.Data.Add("level_stat[score_at_start]", currentPack.TotalScore.ToString());

        int nCards = GameKeeper.Instance.LevelCardLayout.Count;

        post.Data.Add("level_stat[cards_total]", nCards.ToString());
        post.Data.Add("level_stat[coins_at_start]", Inventory.Instance.GetItemCount(Item.COINS).ToString());
        // Placeholder that CoinsPurchased overwrites through the indexer as purchases come in.
        post.Data.Add("level_stat[coins_purchased]", "0");

        post.Data.Add("level_stat[start_shuffle_count]", Inventory.Instance.GetItemCount(EPowerup.Shuffle).ToString());
        post.Data.Add("level_stat[start_undo_count]", Inventory.Instance.GetItemCount(EPowerup.Undo).ToString());
        post.Data.Add("level_stat[start_deckrestore_count]", Inventory.Instance.GetItemCount(EPowerup.DeckRestore).ToString());
        post.Data.Add("level_stat[start_joker_count]", Inventory.Instance.GetItemCount(EPowerup.Joker).ToString());
        post.Data.Add("level_stat[start_wildcard_count]", _countWildcards().ToString());

        // Resets the per-level totals so values from the previous level do not carry into this
        // post.
        levelStartTime = Time.time;
        coinsSpent = 0;
        coinsPurchased = 0;
        sequenceList = string.Empty;
        nPowerupsFound = 0;
        foundPowerups.Length = 0;

        usedPowerups.Clear();
        spendings.Clear();
    }

    int _countWildcards() {
        int result = 0;
        // Relies on enum order: every value from Wildcard2 up to, but not including, Joker is
        // counted as a wildcard, looked up by its enum name.
        for(EPowerup p = EPowerup.Wildcard2; p < EPowerup.Joker; ++p) {
            result += Inventory.Instance.GetItemCount(p.ToString());
        }

        return result;
    }

    public void FinishedLevel(Level level) {
        if(SkipAnalytics) {
            return;
        }

        current.Data.Add("level_stat[score_earned]", GameKeeper.Instance.Score.Total.ToString());

        // Seconds since StartLevel in game time; for example a start at 12.5 and a finish at 80.0
        // give 67.5.
        float duration = Time.time - levelStartTime;

        current.Data.Add("level_stat[seconds_played]",duration.ToString());

        int nCardsOnTable = GameKeeper.Instance.CountCardsOnTable();
        int nCardsOnHoldersAndStock = GameKeeper.Instance.CountCardsInHolders();
        // The holder count includes the stock, so the deck holder is subtracted; for example 10 in
        // holders and stock with 4 in the deck gives 6 on holders and 4 in deck.
        int nCardsOnHolders = nCardsOnHoldersAndStock - GameKeeper.Instance.Deck.Holder.Count;
        int nCardsOnStock = GameKeeper.Instance.Deck.Holder.Count;

        current.Data.Add("level_stat[cards_on_table]", nCardsOnTable.ToString());
        current.Data.Add("level_stat[cards_on_holders]", nCardsOnHolders.ToString());
        current.Data.Add("level_stat[cards_in_deck]", nCardsOnStock.ToString());

        current.Data.Add("level_stat[coins_earned]", _getCoinsEarned().ToString());
        current.Data.Add("level_stat[coins_spent]", coinsSpent.ToString());

        var coinsBreakdown = GameKeeper.Instance.Score.EventCoins;
        foreach(var kv in coinsBreakdown) {
            // Event names are lowercased into the key, so "Combo" becomes level_stat[combo_coins].
            current.Data.Add("level_stat[" + kv.Key.ToLower() + "_coins]", kv.Value.ToString());
        }

        var scoreBreakdown = GameKeeper.Instance.Score.EventScores;
        foreach(var kv in scoreBreakdown) {
            current.Data.Add("level_stat[" + kv.Key.ToLower() + "_score]", kv.Value.ToString());
        }

        var countBreakdown = GameKeeper.Instance.Score.EventCounts;
        foreach(var kv in countBreakdown) {
            current.Data.Add("level_stat[" + kv.Key.ToLower() + "_count]", kv.Value.ToString());
        }

        foreach(var kv in usedPowerups) {
            // These keys are already lowercase because ItemConsumed lowercases them.
            current.Data.Add("level_stat[" + kv.Key + "_used]", kv.Value.ToString());
        }

        foreach(var kv in spendings) {
            current.Data.Add("level_stat[coins_spent_on_" + kv.Key.ToLower() + "]", kv.Value.ToString());
        }

        // Both optional fields are left out entirely when nothing was reported during the level.
        if(sequenceList != string.Empty) {
            current.Data.Add("level_stat[sequences]", sequenceList);
        }

        if(nPowerupsFound > 0) {
            current.Data.Add("level_stat[found_powerups]", foundPowerups.ToString());
        }

        // The finished post is queued before current is replaced, so later calls write into a
        // fresh post.
        AddPostToQueue(current);

        current = new Post();

        System.Action onSuccess = delegate() {
            System.IO.File.Delete(_getDataFilename());
        };

        TrySendingDataToServer(onSuccess);
    }

    /// <summary>
    /// Whole seconds since 1970-01-01 UTC, rounded down; a time 90.7 seconds after the epoch gives
    /// 90.
    /// </summary>
    private static int _toUnixTimeStamp(System.DateTime date) {
        System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        return (int)System.Math.Floor((date.ToUniversalTime()-epoch).TotalSeconds);
    }

    public void OnStoreTransaction(string productId, string extras) {
        // The level post in progress is set aside so that TrySynchronizeData queues only the store
        // post, then it is restored below and collection continues.
        var temp = current;

        current = new Post();

        current.Url = STORE_TRANSACTIONS_URL;

        current.Data.Add("player_uuid", Player.Uuid);
        current.Data.Add("player_name", Player.Name);
        current.Data.Add("player_device", SystemInfo.deviceModel);
        current.Data.Add("time_stamp", _toUnixTimeStamp(System.DateTime.UtcNow).ToString());
        current.Data.Add("product_code", productId);
        current.Data.Add("extra_tag", extras);

        TrySynchronizeData();

        current = temp;
    }

    public void TrySynchronizeData() {
        // An empty post is never queued; a post holding data is queued whatever its URL, and it is
        // queued even when SkipAnalytics is set.
        if(current != null && current.Data.Count > 0) {
            AddPostToQueue(current);
            current = new Post();
        }

        System.Action onSuccess = delegate() {
            System.IO.File.Delete(_getDataFilename());
        };

        TrySendingDataToServer(onSuccess);
    }

    int _getCoinsEarned() {
        int result = 0;

        var coinsBreakdown = GameKeeper.Instance.Score.EventCoins;
        // Sums every event's coins, the same values FinishedLevel writes out one by one.
        foreach(var kv in coinsBreakdown) {
            result += kv.Value;
        }

        return result;
    }

    public void FinishedPack(LevelPack pack) {
        if(SkipAnalytics) {
            return;
        }

        // FinishedLevel has already replaced current, so this goes into a new Post (to the level
        // stats URL) that is queued on the next sync.
        current.Url = LEVEL_STATS_URL;
        current.Data.Add("pack_stat[stars_earned]", pack.Stars.ToString());
        currentPack = null;
    }

    public void ItemAcquired(string itemId, int delta, int newTotal) {
    }

    public void ItemConsumed(string itemId, int delta, int newTotal) {
        if(itemId == Item.COINS) {
            // Removal deltas are treated as negative, so a delta of -5 adds 5 coins to the amount
            // spent.
            coinsSpent -= delta;
        } else {
            // All wildcard variants share one counter, so Wildcard2 and Wildcard3 both count
            // toward level_stat[wildcard_used].
            if(itemId.StartsWith("Wildcard")) {
                itemId = "wildcard";
            }

            string key = itemId.ToLower();
            int count = 0;
            usedPowerups.TryGetValue(key, out count);

            // Missing keys start at 0; two removals of -1 leave a count of 2.
            usedPowerups[key] = count - delta;
        }
    }

    public void CoinsSpent(string onWhat, int howMuch) {
        // Amounts add up per category; FinishedLevel lowercases the category names when it writes
        // them into the post.
        if(spendings.ContainsKey(onWhat)) {
            spendings[onWhat] += howMuch;
        } else {
            spendings.Add(onWhat, howMuch);
        }
    }

    public void PowerupFound(string what) {
        ++nPowerupsFound;

        // Builds a comma-separated list; finding Joker and then Undo gives "Joker, Undo".
        if(nPowerupsFound > 1) {
            foundPowerups.AppendFormat(", {0}", what);
        } else {
            foundPowerups.Append(what);
        }
    }

    public void CoinsPurchased(int howMuch) {
        coinsPurchased += howMuch;
        // The indexer adds the key or replaces it, so repeated purchases leave one running total
        // in current, whatever post current holds.
        current.Data["level_stat[coins_purchased]"] = coinsPurchased.ToString();
    }

    public void ReportSequence(string sequenceData) {
        // Each fragment is joined with no separator, so sequenceData must carry its own
        // delimiters.
        sequenceList += sequenceData;
    }

    public void TrySendingDataToServer(System.Action onSuccess) {
        // While a send is in progress, later calls do nothing, neither saving to the file nor
        // sending.
        if(alreadySendingData) {
            return;
        }

        // The sender is looked up by the name "_http" on each call; if that object is missing, the
        // data is only saved.
        GameObject HTTP = GameObject.Find("_http");
        if(_checkInternetConnection() && HTTP != null && bufferedData.Count > 0) {
            alreadySendingData = true;
            // The first callback writes the queue to the file and clears the flag; the second
            // clears the flag and runs onSuccess, which deletes the file.
            HTTP.GetComponent<HttpScript>().POST(bufferedData, delegate () { _dumpBufferedData(); }, delegate() {
                alreadySendingData = false;
                if (onSuccess != null) {
                    onSuccess();
                }
            });
        } else {
            // Also runs when the queue is empty, which writes a file with an empty posts list.
            _dumpBufferedData();
        }
    }

    bool _checkInternetConnection() {
        // Any reachability other than NotReachable counts as connected; this reports the network
        // type only and does not mean the server can be reached.
        if(Application.internetReachability != NetworkReachability.NotReachable) {
            isConnectedToInternet = true;
        } else {
            isConnectedToInternet = false;
        }

        return isConnectedToInternet;
    }
}
