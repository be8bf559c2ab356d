/*
 * Holds PlayerPrefs key names and default values for user identity, stored data, configs, rankings
 * and push delivery. Keys with {0} or {1} are composite-format templates, so their placeholders
 * must be filled before use as a key.
 */
namespace Assets.Scripts.Helpers.Constant
{
    public class Constants
    {
        public class PlayerPrefKeys
        {
            public const string DEFAULT_USER_NAME = "Guest";
            public const string DEFAULT_FACEBOOK_ID = "NaN";

            public const string USER_ID_KEY = "USER_ID";
            public const string USER_DATA_KEY = "USER_DATA";
            public const string CONFIGS_KEY = "CONFIGS";
            /// <summary>
            /// Each ranking has a last-show-time key next to its data key.
            /// </summary>
            public const string GLOBALRANKING_LIVETIME="GlobalRanking_LastShowTime_{0}";
            public const string GLOBALRANKING_DATA="GlobalRanking_{0}";
            public const string LOCALRANKING_LIVETIME="LocalRanking_LastShowTime_{0}";
            public const string LOCALRANKING_DATA="LocalRanking_{0}";
            public const string FACEBOOKRANKING_LIVETIME="FacebookRanking_LastShowTime_{0}_{1}";
            public const string FACEBOOKRANKING_DATA="FacebookRanking";
            public const string ONLINE_PUSH_DELIVERY="OnlinePushDelivery_{0}_{1}";
        }
    }
}
