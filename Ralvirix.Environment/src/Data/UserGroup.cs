/*
 * Static settings for the current channel and order system, with a flag that chooses which of two
 * fixed order-system strings OrderSystemPart returns.
 */
namespace Ralvirix.Environment.Data
{
    // depends on environment, channel
    public class UserGroup
    {
        public const bool DEVELOPER = false;
        public static string ChannelName = "";
        public static bool OrderSystemBetaTester = false;
        public static string OrderSystemPart 
        {
            get
            {
                if(OrderSystemBetaTester)
                {
                    return "test_0931";
                }

                return "live_2941";
            }
        }
    }
}
