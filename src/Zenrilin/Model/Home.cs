/*
 * A flat record of flags, counts and nested records with no behaviour: new-item and event flags,
 * the daily reward, notices, the playable theme and stage, revive status and a list of revive
 * costs.
 */
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Util;
using UnityEngine;

namespace Zenrilin.Model
{
    public class Home
    {
        public PlayerDailyReward playerDailyReward;
        public List<Notice> notices;
        public bool newNotice;
        public bool newMonster;
        public bool gatcharEvent;
        public bool shopEvent;
        public bool themeEvent;
        public short remainDailyMissionCount;
        public bool newCollectionMonster;
        public bool newArrivalMail;
        public bool emergencyDailyMission;
        public bool yardFull;
        public Theme playableTheme;
        public short stageNum;
        public bool newRecommenderCompensation;
        public bool approchAchievement;
        public bool onTimeEventReward;
        public int essenceDungeonPlayCount;
        public TowerInTheSkyInformation hole;
        public bool tierUpComplete;
        public bool reviveEnable;
        public List<int> reviveCost;
        public bool reincarnation;
    }
}
