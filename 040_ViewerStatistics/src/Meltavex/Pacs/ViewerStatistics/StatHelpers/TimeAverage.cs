/*
 * Small holders for timing statistics. TimeAverage keeps a running total and count and reports
 * their mean, and StudyAverage and ModalityAverage pair one with a study or a modality.
 */
using System;

namespace Meltavex.Pacs.ViewerStatistics.StatHelpers
{
    public class ModalityAverage
    {
        public string Modality;
        public TimeAverage Average;
    }

    public class StudyAverage
    {
        public string StudyUID;
        public string Modality;
        public System.Diagnostics.Stopwatch Timer;
        public TimeAverage Average;
        public int Count;
    }


    public class TimeAverage
    {
        private TimeSpan mTotalTime;
        private int mCount;

        public void AddTime(TimeSpan newTimeStat)
        {
            mTotalTime = mTotalTime.Add(newTimeStat);
            ++mCount;
        }

        public void Reset()
        {
            mTotalTime = TimeSpan.Zero;
            mCount = 0;
        }

        public TimeSpan AverageTime
        {
            get
            {
                if (mCount != 0)
                {
                    // Integer tick division truncates. Adding 3 s and 5 s gives a count of 2 and
                    // an average of 4 s, and a zero count reports zero.
                    return TimeSpan.FromTicks(mTotalTime.Ticks / mCount);
                }
                else
                {
                    return TimeSpan.Zero;
                }
            }
        }
    }
}
