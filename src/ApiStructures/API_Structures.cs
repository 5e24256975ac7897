/*
 * Declares the records exchanged with a game backend: request wrappers, response envelopes and the
 * records nested inside them. Every type is a [Serializable] struct of public fields. The fields
 * keep snake_case names because a field-based serializer reads and writes members by field name,
 * so renaming a field changes its serialized name. Requests mostly nest one record under a single
 * field such as arena_play, user or device, while responses carry arrays, a meta block or an Error
 * array. Nested records are structs, so they are copied by value and are never null; strings and
 * arrays can be null.
 */
using System;

namespace ApiStructures
{
    /// <summary>
    /// One arena event on a level. start_at and end_at stay as raw strings, so any date parsing
    /// happens wherever they are read.
    /// </summary>
    [Serializable]
    public struct Arena
    { 
        public int id;

        public Level level;

        public string start_at;

        public string end_at;

        public string type;

        public int sequence;
    }

    /// <summary>
    /// Rows for one leaderboard scope. The array can be null, so check it before indexing.
    /// </summary>
    [Serializable]
    public struct ArenaLeaderboardResponse
    { 
        public ArenaPlayLeaderboard[] leaderboard;
    }

    /// <summary>
    /// Holds three separately ranked leaderboards for one arena (global, country and friends), plus
    /// a meta block that carries a Box.
    /// </summary>
    [Serializable]
    public struct ArenaLeaderboardScoped
    { 
        public ArenaLeaderboardScopedMeta meta;

        public ArenaLeaderboardResponse global;

        public ArenaLeaderboardResponse country;

        public ArenaLeaderboardResponse friends;
    }

    [Serializable]
    public struct ArenaLeaderboardScopedMeta
    { 
        public Box box;
    }

    /// <summary>
    /// A player's own arena run with rank and points. ArenaPlayPost and ArenaPlayPut each send only
    /// a subset of these fields.
    /// </summary>
    [Serializable]
    public struct ArenaPlay
    { 
        public int id;

        public float time;

        public string replay;

        public int retries;

        public int play_count;

        public ArenaPlayMetadata metadata;

        public int rank;

        public int points;
    }

    /// <summary>
    /// Has no fields, so it is written as an empty object.
    /// </summary>
    [Serializable]
    public struct ArenaPlayEmptyPut
    { 
    }

    /// <summary>
    /// Nests the field-less record under arena_play, so the body names the play key but holds no
    /// values.
    /// </summary>
    [Serializable]
    public struct ArenaPlayEmptyPutRequest
    { 
        public ArenaPlayEmptyPut arena_play;
    }

    /// <summary>
    /// Has the same fields as ArenaPlay without retries and play_count, and adds the User who made
    /// the run.
    /// </summary>
    [Serializable]
    public struct ArenaPlayLeaderboard
    { 
        public User user;

        public int id;

        public float time;

        public string replay;

        public ArenaPlayMetadata metadata;

        public int rank;

        public int points;
    }

    [Serializable]
    public struct ArenaPlayMetadata
    { 
        public float[] splits;
    }

    /// <summary>
    /// Holds only counters: no time, replay or rank.
    /// </summary>
    [Serializable]
    public struct ArenaPlayPost
    { 
        /// <summary>
        /// Only send to be +1'd in post for arena
        /// </summary>
        public int retries;

        public int play_count;
    }

    [Serializable]
    public struct ArenaPlayPostRequest
    { 
        public ArenaPlayPost arena_play;
    }

    /// <summary>
    /// Holds a run's replay, time and splits. It carries no counters or rank.
    /// </summary>
    [Serializable]
    public struct ArenaPlayPut
    { 
        public string replay;

        public float time;

        public ArenaPlayMetadata metadata;
    }

    [Serializable]
    public struct ArenaPlayPutRequest
    { 
        public ArenaPlayPut arena_play;
    }

    /// <summary>
    /// Wraps a full ArenaPlay, unlike the Post and Put wrappers that send partial records.
    /// </summary>
    [Serializable]
    public struct ArenaPlayRequest
    { 
        public ArenaPlay arena_play;
    }

    [Serializable]
    public struct ArenaRequest
    { 
        public Arena arena;
    }

    [Serializable]
    public struct ArenaResponse
    { 
        public Arena[] arenas;
    }

    /// <summary>
    /// A single arena answer that carries only meta.players. Each entry pairs a scope string with a
    /// count.
    /// </summary>
    [Serializable]
    public struct ArenaSingleResponse
    { 
        public ArenaSingleResponseMeta meta;
    }

    [Serializable]
    public struct ArenaSingleResponseMeta
    { 
        public ArenaSingleResponsePlayer[] players;
    }

    [Serializable]
    public struct ArenaSingleResponsePlayer
    { 
        public string scope;

        public int count;
    }

    /// <summary>
    /// Compact box reference. LootBox repeats id, type and item_count and adds the box contents.
    /// </summary>
    [Serializable]
    public struct Box
    { 
        public int id;

        public string type;

        public int item_count;
    }

    [Serializable]
    public struct BoxResponse
    { 
        public LootBox[] boxes;
    }

    /// <summary>
    /// Rewards split by kind. Compared with EventReward, it also lists user_box_item_loots.
    /// </summary>
    [Serializable]
    public struct BoxRewards
    { 
        public UserSkin[] user_skins;

        public UserBox[] user_boxes;

        public UserBoxItemLoot[] user_box_item_loots;

        public Item[] items;

        public Currency[] currencies;
    }

    [Serializable]
    public struct Challenge
    { 
        public int id;

        public string type;
    }

    [Serializable]
    public struct Currency
    { 
        public int id;

        public string type;

        public int amount;
    }

    [Serializable]
    public struct CurrencyResponse
    { 
        public Currency[] currencies;
    }

    /// <summary>
    /// Device record that travels inside DeviceRequest and inside Registration. It holds both
    /// push_token and api_token as plain strings.
    /// </summary>
    [Serializable]
    public struct Device
    { 
        public int id;

        public int user_id;

        public string name;

        public string device_type;

        public string unique_identifier;

        public string os_version;

        public bool notifications_enabled;

        public string push_token;

        public string api_token;
    }

    /// <summary>
    /// A Device cut down to the notification flag, so an update sends only that toggle.
    /// </summary>
    [Serializable]
    public struct DeviceNotification
    { 
        public bool notifications_enabled;
    }

    [Serializable]
    public struct DeviceNotificationRequest
    { 
        public DeviceNotification device;
    }

    [Serializable]
    public struct DeviceRequest
    { 
        public Device device;
    }

    /// <summary>
    /// One error entry. message, field and detail are plain strings, and any of them may be null.
    /// </summary>
    [Serializable]
    public struct Error
    { 
        public string message;

        public string field;

        public string detail;
    }

    /// <summary>
    /// Error envelope holding an array of Error entries. UserErrorHandler uses the same shape and
    /// adds a meta block.
    /// </summary>
    [Serializable]
    public struct ErrorHandler
    { 
        public Error[] errors;
    }

    /// <summary>
    /// Same reward lists as BoxRewards, minus the loot entries.
    /// </summary>
    [Serializable]
    public struct EventReward
    { 
        public UserSkin[] user_skins;

        public UserBox[] user_boxes;

        public Item[] items;

        public Currency[] currencies;
    }

    [Serializable]
    public struct EventRewardsResponse
    { 
        public EventReward rewards;
    }

    /// <summary>
    /// An amount of experience points labelled by a type string.
    /// </summary>
    [Serializable]
    public struct Experience
    { 
        public int id;

        public int points;

        public string type;
    }

    [Serializable]
    public struct ExperienceResponse
    { 
        public Experience[] experiences;
    }

    /// <summary>
    /// Sends Facebook ids as strings. FriendsResponse is the matching shape that holds User
    /// records.
    /// </summary>
    [Serializable]
    public struct FriendsRequest
    { 
        public string[] facebook_ids;
    }

    [Serializable]
    public struct FriendsResponse
    { 
        public User[] friends;
    }

    /// <summary>
    /// expires_at is a raw string and amount is a count. Nothing here parses or checks either one.
    /// </summary>
    [Serializable]
    public struct Item
    { 
        public int id;

        public string type;

        public string expires_at;

        public int amount;
    }

    [Serializable]
    public struct ItemResponse
    { 
        public Item[] items;
    }

    [Serializable]
    public struct LeaderboardResponse
    { 
        public LeaderboardUser[] leaderboard;
    }

    /// <summary>
    /// Same three scopes as the arena version, but with no meta block.
    /// </summary>
    [Serializable]
    public struct LeaderboardScoped
    { 
        public LeaderboardResponse global;

        public LeaderboardResponse country;

        public LeaderboardResponse friends;
    }

    /// <summary>
    /// This is a modified version of the user to support the leaderboards which return best points.
    /// </summary>
    [Serializable]
    public struct LeaderboardUser
    { 
        public int id;

        public string name;

        public string apple_id;

        public string fb_id;

        public string google_id;

        public string country_code;

        public string country_name;

        public string last_ip;

        public string first_name;

        public string last_name;

        public string email;

        public string time_zone;

        public int xp_points;

        public int xp_level;

        public UserMetadata metadata;

        /// <summary>
        /// Every field above matches User one for one, so code that copies between the two must
        /// keep both in step. rank and the three points fields are the only additions.
        /// </summary>
        public int rank;

        public int arena_points;

        public int level_points;

        public int best_points;
    }

    /// <summary>
    /// par_time and all_coins_par_time are ints, while run times elsewhere are floats. Comparing
    /// them therefore mixes int and float.
    /// </summary>
    [Serializable]
    public struct Level
    { 
        public int id;

        public string name;

        public int coins;

        public int par_time;

        public int all_coins_par_time;

        public string type;
    }

    [Serializable]
    public struct LevelLeaderboardResponse
    { 
        public LevelPlayLeaderboard[] leaderboard;
    }

    [Serializable]
    public struct LevelLeaderboardScoped
    { 
        public LevelLeaderboardResponse global;

        public LevelLeaderboardResponse country;

        public LevelLeaderboardResponse friends;
    }

    /// <summary>
    /// A player's state on one level: unlock flags, replay, time, star flags and play count.
    /// </summary>
    [Serializable]
    public struct LevelPlay
    { 
        public int id;

        public Level level;

        public int sequence;

        public bool unlocked;

        public string replay;

        public float time;

        public bool replay_unlocked;

        /// <summary>
        /// One flag per star, in the order sent. The length is not fixed here, and the array can be
        /// null.
        /// </summary>
        public bool[] stars;

        public int play_count;
    }

    /// <summary>
    /// A leaderboard row. The existing comment on id marks it as the level play's id, not the
    /// user's or the level's.
    /// </summary>
    [Serializable]
    public struct LevelPlayLeaderboard
    { 
        public User user;

        public Level level;

        /// <summary>
        /// this is LEVEL PLAY ID returned by server
        /// </summary>
        public int id;

        public float time;

        public string replay;

        public int rank;
    }

    [Serializable]
    public struct LevelPlayRequest
    { 
        public LevelPlay level_play;
    }

    [Serializable]
    public struct LevelPlayResponse
    { 
        public LevelPlay[] level_plays;
    }

    /// <summary>
    /// A granted reward described by optional parts: a skin, an item type, a currency type or a
    /// box. Skin and Box are structs and can't be null, so checking whether one is present means
    /// looking at its contents, such as id.
    /// </summary>
    [Serializable]
    public struct Loot
    { 
        public int id;

        public Skin rewarded_skin;

        public string rewarded_item_type;

        public string rewarded_currency_type;

        public Box rewarded_box;

        public int quantity;

        public float expire_duration;
    }

    [Serializable]
    public struct LootBox
    { 
        public int id;

        public string type;

        public int item_count;

        public LootBoxItem[] box_items;
    }

    /// <summary>
    /// id is a string here, although ids are ints in most other structs.
    /// </summary>
    [Serializable]
    public struct LootBoxItem
    { 
        public string id;

        public string type;

        public int quantity;

        public LootBoxItemsLoot[] loots;
    }

    /// <summary>
    /// Carries a weight beside the reward fields. The skin is referenced by the int
    /// rewarded_skin_id rather than by a nested Skin as in Loot.
    /// </summary>
    [Serializable]
    public struct LootBoxItemsLoot
    { 
        public int id;

        public int weight;

        public string rewarded_item_type;

        public string rewarded_currency_type;

        public int rewarded_skin_id;

        public int quantity;

        public string box_item_type;
    }

    /// <summary>
    /// metadata bundles optional context (user, level, arena) and a text template whose bindings
    /// supply named strings.
    /// </summary>
    [Serializable]
    public struct Notification
    { 
        public int id;

        public string type;

        public string title;

        public bool read;

        public NotificationMeta metadata;

        public string message;
    }

    [Serializable]
    public struct NotificationMeta
    { 
        public User user;

        public Level level;

        public Arena arena;

        public NotificationMetaTemplate template;
    }

    [Serializable]
    public struct NotificationMetaTemplate
    { 
        public string text;

        public string rich_text_title;

        public NotificationMetaTemplateBindings bindings;
    }

    /// <summary>
    /// Every binding is a string, including old_reward, new_reward and ends_in. Callers must format
    /// any numbers before storing them here.
    /// </summary>
    [Serializable]
    public struct NotificationMetaTemplateBindings
    { 
        public string old_reward;

        public string new_reward;

        public string name;

        public string ends_in;

        public string level_name;
    }

    /// <summary>
    /// Nested under notification so that an update sends only the read flag.
    /// </summary>
    [Serializable]
    public struct NotificationRead
    { 
        public bool read;
    }

    [Serializable]
    public struct NotificationRequest
    { 
        public NotificationRead notification;
    }

    /// <summary>
    /// One page of notifications. meta gives page_number, page_size, total_pages and total_entries
    /// for requesting further pages.
    /// </summary>
    [Serializable]
    public struct NotificationResponse
    { 
        public NotificationResponseMeta meta;

        public Notification[] notifications;
    }

    [Serializable]
    public struct NotificationResponseMeta
    { 
        public int total_pages;

        public int total_entries;

        public int page_size;

        public int page_number;
    }

    /// <summary>
    /// Repeats Purchase's transaction and currency fields, and adds id and eur_amount.
    /// </summary>
    [Serializable]
    public struct Order
    { 
        public int id;

        public string transaction_receipt;

        public string transaction_date_utc;

        public string transaction_date_local;

        public string store_transaction_id;

        public string store_product_id;

        public string status;

        public string mode;

        public float local_currency_amount;

        public string local_currency;

        public float eur_amount;
    }

    [Serializable]
    public struct OrderResponse
    { 
        public Order[] orders;
    }

    [Serializable]
    public struct Price
    { 
        public int id;

        public string currency_type;

        public int amount;
    }

    /// <summary>
    /// price is a nested Price value. The Google and Apple store ids are separate strings, and
    /// either may be null.
    /// </summary>
    [Serializable]
    public struct Product
    { 
        public int id;

        public string currency;

        public string currency_type;

        public string buyable_type;

        public string box_type;

        public Skin skin;

        public Price price;

        public string item_type;

        public float expire_duration;

        public int quantity;

        public string google_store_id;

        public string apple_store_id;

        public ProductMetadata metadata;
    }

    [Serializable]
    public struct ProductMetadata
    { 
        public string store_title;

        public string store_description;
    }

    [Serializable]
    public struct ProductsResponse
    { 
        public Product[] products;
    }

    /// <summary>
    /// Sent inside PurchaseRequest. raw_purchase_data and transaction_receipt are kept as opaque
    /// strings.
    /// </summary>
    [Serializable]
    public struct Purchase
    { 
        public string store_product_id;

        public string store_transaction_id;

        public string transaction_date_local;

        public string transaction_date_utc;

        public string transaction_receipt;

        public string raw_purchase_data;

        public string mode;

        public string status;

        public float local_currency_amount;

        public string local_currency;
    }

    [Serializable]
    public struct PurchaseMeta
    { 
        public Order order;
    }

    [Serializable]
    public struct PurchaseRequest
    { 
        public Purchase purchase;
    }

    /// <summary>
    /// Holds the resulting Order at meta.order.
    /// </summary>
    [Serializable]
    public struct PurchaseResponse
    { 
        public PurchaseMeta meta;
    }

    /// <summary>
    /// Pairs a User and a Device so that both travel in one registration body.
    /// </summary>
    [Serializable]
    public struct Registration
    { 
        public User user;

        public Device device;
    }

    [Serializable]
    public struct RegistrationRequest
    { 
        public Registration registration;
    }

    /// <summary>
    /// skin_id is a string here, while Skin.id and LootBoxItemsLoot.rewarded_skin_id are ints.
    /// </summary>
    [Serializable]
    public struct Reward
    { 
        public int id;
        public string currency_type;

        public Box box;

        public string rewardable_type;

        public string skin_id;

        public string item_type;

        public float expire_duration;

        public int quantity;
    }

    [Serializable]
    public struct RewardsResponse
    {
        public Reward[] rewards;
    }

    /// <summary>
    /// Both key and value are strings, so any typed setting must be parsed by its reader.
    /// </summary>
    [Serializable]
    public struct Setting
    { 
        public string key;

        public string value;
    }

    [Serializable]
    public struct SettingsResponse
    { 
        public Setting[] settings;
    }

    [Serializable]
    public struct Skin
    { 
        public int id;

        /// <summary>
        /// CAREFUL, could be NULL
        /// </summary>
        public string name;

        public int parts_count;

        public SkinMetadata metadata;

        public SkinGroup group;
    }

    [Serializable]
    public struct SkinGroup
    { 
        public int id;

        public string name;

        public string type;

        public int collectible_id;
    }

    [Serializable]
    public struct SkinMetadata
    { 
        public SkinMetadataGroup group;

        public int sequence;
    }

    [Serializable]
    public struct SkinMetadataGroup
    { 
        public string name;

        public int sequence;
    }

    [Serializable]
    public struct StatusResponse
    { 
        public string status;
    }

    /// <summary>
    /// Full user profile. metadata nests a Skin by value, so a user with no skin still has a zeroed
    /// Skin rather than null.
    /// </summary>
    [Serializable]
    public struct User
    { 
        public int id;

        public string name;

        public string apple_id;

        public string fb_id;

        public string google_id;

        public string country_code;

        public string country_name;

        public string last_ip;

        public string first_name;

        public string last_name;

        public string email;

        public string time_zone;

        public int xp_points;

        public int xp_level;

        public UserMetadata metadata;
    }

    /// <summary>
    /// opened_at is a raw string and box is a nested Box value.
    /// </summary>
    [Serializable]
    public struct UserBox
    { 
        public int id;

        public string opened_at;

        public Box box;
    }

    /// <summary>
    /// Links a Loot to its user box and box item through the int ids user_box_id and box_item_id
    /// instead of nested records.
    /// </summary>
    [Serializable]
    public struct UserBoxItemLoot
    { 
        public int id;

        public int user_box_id;

        public Loot loot;

        public int box_item_id;
    }

    /// <summary>
    /// Returns the opened box together with the rewards it produced.
    /// </summary>
    [Serializable]
    public struct UserBoxOpenResponse
    { 
        public UserBox user_box;

        public BoxRewards rewards;
    }

    [Serializable]
    public struct UserBoxResponse
    { 
        public UserBox[] user_boxes;
    }

    /// <summary>
    /// Ties a challenge and a level to this user's status string.
    /// </summary>
    [Serializable]
    public struct UserChallenge
    { 
        public int id;

        public string status;

        public Challenge challenge;

        public Level level;
    }

    [Serializable]
    public struct UserChallengeResponse
    { 
        public UserChallenge[] user_challenges;
    }

    /// <summary>
    /// ErrorHandler plus meta. A rejected user update carries the user the request clashed with in
    /// meta.user.
    /// </summary>
    [Serializable]
    public struct UserErrorHandler
    { 
        public Error[] errors;

        public UserErrorHandlerMeta meta;
    }

    [Serializable]
    public struct UserErrorHandlerMeta
    { 
        public User user;
    }

    /// <summary>
    /// Current xp_points and xp_level, with meta.tier giving that level's lo and hi bounds.
    /// </summary>
    [Serializable]
    public struct UserExperience
    { 
        public int xp_points;

        public int xp_level;

        public UserExperienceMeta meta;
    }

    [Serializable]
    public struct UserExperienceMeta
    { 
        public UserExperienceTier tier;
    }

    /// <summary>
    /// The points range of one xp level, from lo to hi.
    /// </summary>
    [Serializable]
    public struct UserExperienceTier
    { 
        public int lo;

        public int hi;

        public int level;
    }

    /// <summary>
    /// Carries only fb_id, nested under user by UserFacebookRequest.
    /// </summary>
    [Serializable]
    public struct UserFacebook
    { 
        public string fb_id;
    }

    [Serializable]
    public struct UserFacebookRequest
    { 
        public UserFacebook user;
    }

    [Serializable]
    public struct UserMetadata
    { 
        public Skin skin;
    }

    [Serializable]
    public struct UserRequest
    { 
        public User user;
    }

    /// <summary>
    /// Owned-skin record. Its own id is distinct from skin.id, and parts sits beside the nested
    /// skin's parts_count.
    /// </summary>
    [Serializable]
    public struct UserSkin
    { 
        public int id;

        public int parts;

        public bool selected;

        public Skin skin;
    }

    /// <summary>
    /// Only the selection flag is sent when a skin is selected.
    /// </summary>
    [Serializable]
    public struct UserSkinPut
    { 
        public bool selected;
    }

    [Serializable]
    public struct UserSkinRequest
    { 
        public UserSkinPut user_skin;
    }

    [Serializable]
    public struct UserSkinsResponse
    { 
        public UserSkin[] user_skins;
    }
}
