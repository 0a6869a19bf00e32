/*
 * Animation clip ids for the daily chart and for two character sets, plus the daily chart's
 * progress stages. Some daily chart members are aliases that share a value with another member.
 * Enum.GetName or ToString on a shared value may return either name.
 */
namespace Teldelix.Jalvavia.UI
{
    public enum DAILYCHART_ANIMATIONS
    {
        PROGRESS_1,
        PROGRESS_1_LOOP,
        PROGRESS_2,
        PROGRESS_2_LOOP,
        PROGRESS_3,
        PROGRESS_3_LOOP,
        PROGRESS_4,
        PROGRESS_4_LOOP,
        PROGRESS_COMPLETE,
        REGRESS_4,
        REGRESS_3,
        REGRESS_2,
        REGRESS_1,
        EMPTY_LOOP,
        /// <summary>
        /// The STAGE loops reuse the PROGRESS loop values. For example, STAGE1_LOOP equals
        /// PROGRESS_1_LOOP, which is 1, and STAGE4_LOOP equals PROGRESS_4_LOOP, which is 7.
        /// </summary>
        STAGE1_LOOP = PROGRESS_1_LOOP,
        STAGE2_LOOP = PROGRESS_2_LOOP,
        STAGE3_LOOP = PROGRESS_3_LOOP,
        STAGE4_LOOP = PROGRESS_4_LOOP,
        /// <summary>
        /// FORWARD_STAGE_n points one step ahead. FORWARD_STAGE_1 equals PROGRESS_2 (2), and
        /// FORWARD_STAGE_4 equals PROGRESS_COMPLETE (8).
        /// </summary>
        FORWARD_STAGE_1 = PROGRESS_2,
        FORWARD_STAGE_2 = PROGRESS_3,
        FORWARD_STAGE_3 = PROGRESS_4,
        FORWARD_STAGE_4 = PROGRESS_COMPLETE,
    }

    /// <summary>
    /// STAGE_n has the value n, with NO_PROGRESS at 0 and COMPLETE at 5.
    /// </summary>
    public enum DAILY_CHART_PROGRESS
    {
        NO_PROGRESS,
        STAGE_1,
        STAGE_2,
        STAGE_3,
        STAGE_4,
        COMPLETE,
    }

    internal enum GLORIA_ANIMATIONS
    {
        IDLE,
        WAVE,
        DOUBLE_WAVE,
        KISS,
        EAT_SUGAR,
        EAT_FOOD,
    }

    internal enum MELMAN_ANIMATIONS
    {
        IDLE,
        YEAH,
        YEAH2,
        SAD,
        KISS,
        HAPPY_DROP,
        HAPPY_RUN,
    }
}
