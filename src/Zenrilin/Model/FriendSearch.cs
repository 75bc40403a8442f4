/*
 * Holds one entry of a friend listing: stage, theme and play counts, a monster deck, combat stats
 * and a nickname. The stored nickname is the decoded text, so reading it does not give back the
 * value that was assigned.
 */
using System;
using System.Collections.Generic;
using Zenrilin.Model;

namespace Zenrilin.Model {
    public class FriendSearch {
        public int friendNum;
        public int stageNum;
        public int themeNum;
        public int playCount;
        public int clearCount;
        public bool recommend;
        public List<Monster> deckInfo;
        public int baseHP;
        public int baseAttackPower;
        public int raidDamage;
        public int raidCount;

        private string _nickname;

        public int maxDeckCost;
        public int level;
        public int reviveCount;

        public string nickname {
            get {
                return _nickname;
            }
            set {
                // Expects Base64 text of UTF-8 bytes; input that is not valid Base64 makes
                // Convert.FromBase64String throw a FormatException.
                _nickname = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value));
            }
        }
    }
}
