// Stands in for the game's socket client plugin: the listener interfaces the plugin calls back and
// the ranking entry it fills.
namespace socketplugin
{
    public interface connectListener
    {
        void doneconnect();
    }

    public interface loginListenner
    {
        void donelogin();
    }

    public interface seachmatchListener
    {
        /// <summary>The opponent's details; lagTime is in milliseconds.</summary>
        void doneseachmatch(string country, string name, int weaponid, int hatid, int winrate, int winstreak, double lagTime);
    }

    public interface rankingListener
    {
        void doneranking();
    }

    public interface rewardedrankListener
    {
        void donerewardedrank(byte id);
    }

    public interface getscoreListener
    {
        void donegetscore(int score, byte idscore);
    }

    public interface usingitemsupportenemyListener
    {
        void doneusingitemsupportenemy(byte item, double health);
    }

    public interface behitListener
    {
        void donebehit(double health, byte iddamage);
    }

    public interface gameoverListener
    {
        /// <summary>deviceID is the winner's device; the two scores are the winner's and the loser's.</summary>
        void donewinlose(string deviceID, int player1, int player2);

        /// <summary>player1 is this device's score, player2 the opponent's.</summary>
        void donedraw(int player1, int player2);
    }

    public interface unavailabletableListener
    {
        void doneunavailable();
    }

    public interface chatListener
    {
        void donechat(string text);
    }

    /// <summary>One row of a ranking list; i is the zero-based place.</summary>
    public class Ranking
    {
        public int i;
        public string name;
        public long score;
        public string countrycode;
    }
}
