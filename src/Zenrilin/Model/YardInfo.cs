/*
 * Holds one player's yard state and advances its timers: three YardDetail yards, a bait yard, the
 * gatchar flags and fee, and the active buff with its remaining time. Update counts down the
 * free-gatchar and buff timers by the elapsed seconds, sets freeGatchar or drops yardBuff when a
 * timer reaches zero, then passes the tick to each yard, telling the three detail yards whether
 * the current daily event targets them. YardProductivity pairs a yard type with a float
 * productivity.
 */
namespace Zenrilin.Model
{
    public class YardInfo
    {
        public YardDetail tuneYard;
        public YardDetail essenceYard;
        public YardDetail gatcharPointYard;
        public BaitYardDetail baitYard;

        public bool freeGatchar;
        public bool gatcharAvailable;
        public YardBuff yardBuff;
        public YardBuff yardGatcharResult;

        public long productionUpdateDtm;

        public short gatcharFee;
        public int freeGatcharRequiredSec;
        public int buffRemainSec;

        /// <summary>
        /// Timers move only while positive, so a zero timer stays at zero. Example:
        /// freeGatcharRequiredSec 30 with elapsedSec 45 gives -15, which is clamped to 0 and sets
        /// freeGatchar true.
        /// </summary>
        public void Update(int elapsedSec)
        {
            if (freeGatcharRequiredSec > 0)
            {
                freeGatcharRequiredSec -= elapsedSec;
                if (freeGatcharRequiredSec <= 0)
                {
                    freeGatcharRequiredSec = 0;
                    freeGatchar = true;
                }
            }
            // When the buff runs out, only yardBuff is cleared; yardGatcharResult is left as it
            // was.
            if (buffRemainSec > 0)
            {
                buffRemainSec -= elapsedSec;
                if (buffRemainSec <= 0)
                {
                    buffRemainSec = 0;
                    yardBuff = null;
                }
            }
            // The flag is true only when a daily event exists, its type matches this yard and it
            // is in time. The null check comes first so the other two reads are never made on a
            // missing event.
            tuneYard.Update(elapsedSec,
                Zenrilin.Support.Constant.dailyEvent != null
                && Zenrilin.Support.Constant.dailyEvent.eventType == DailyEventType.TUNE_YARD
                && Zenrilin.Support.Constant.dailyEvent.isInTime);
            essenceYard.Update(elapsedSec,
                Zenrilin.Support.Constant.dailyEvent != null
                && Zenrilin.Support.Constant.dailyEvent.eventType == DailyEventType.ESSENCE_YARD
                && Zenrilin.Support.Constant.dailyEvent.isInTime);
            gatcharPointYard.Update(elapsedSec,
                Zenrilin.Support.Constant.dailyEvent != null
                && Zenrilin.Support.Constant.dailyEvent.eventType == DailyEventType.GATCHAR_POINT_YARD
                && Zenrilin.Support.Constant.dailyEvent.isInTime);
            // The bait yard gets no event flag. All four yard fields must be set before Update
            // runs.
            baitYard.Update(elapsedSec);
        }
    }

    public class YardProductivity
    {
        public YardType yardType;
        public float productivity;
    }
}
