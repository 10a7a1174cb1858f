/*
 * Millisecond timers advanced by frame delta times, plus a list walker. BehaviorTimer converts
 * each Update's seconds to milliseconds and reports when the set time has passed.
 * BehaviorBetweenTimer adds a window check, EventTimer fires a callback once per arming, and
 * NavegationTable returns list items back and forth.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BehaviorDesigner.Runtime.Tasks
{
    public class BehaviorTimer {
        public double MilliSeconds;
        public double elapse;

        public BehaviorTimer(float timeMilliSecond)
        {
            this.MilliSeconds = timeMilliSecond;
        }

        /// <summary>
        /// deltaTime is in seconds, so 0.016 adds 16 ms.
        /// </summary>
        public bool Update(float deltaTime)
        {
            elapse += deltaTime * 1000.0f;
            return  IsOver();
        }

        public virtual double CheckTime()
        {
            return MilliSeconds - elapse;
        }

        /// <summary>
        /// Returns the overrun as a positive value once over, and the negative remaining time
        /// before that. With 1000 ms set, 1250 ms elapsed gives 250, and 400 ms elapsed gives -600.
        /// </summary>
        public virtual double OverTime(){
            return IsOver() ? Mathf.Abs((int)CheckTime()) : CheckTime() * -1;
        }



        public bool IsOver()
        {
            return CheckTime() <= 0;
        }
        public void Reset()
        {
            elapse = 0;
        }
    }

    public class BehaviorBetweenTimer : BehaviorTimer {
        int startMS;
        int endMS;

        /// <summary>
        /// The total is start plus end, so the remaining time falls inside [start, end] exactly
        /// when the elapsed time does. With 200 and 500 the total is 700, and 300 ms elapsed leaves
        /// 400, which is in time.
        /// </summary>
        public BehaviorBetweenTimer(int _startMS, int _endMS) : base(_startMS + _endMS)
        {
            // A start later than the end throws.
            if(_startMS > _endMS)
            {
                throw new Exception("end value must bigger than start");
            }

            this.startMS = _startMS;
            this.endMS = _endMS;
        }

        public bool IsInTime()
        {
            return CheckTime() >= startMS && CheckTime() <= endMS ? true : false;
        }
    }
    public class EventTimer
    {
        double MilliSeconds;
        double elapse;

        Func<int> onEvent;

        bool enable = true;

        public EventTimer(float timeMilliSecond, Func<int> method)
        {
            this.onEvent = method;
            this.MilliSeconds = timeMilliSecond;
            // A negative time leaves the timer disarmed until AddNew or Reset is called.
            this.enable = timeMilliSecond >= 0;
        }

        public void AddNew(float timeMilliSecond)
        {
            this.MilliSeconds = timeMilliSecond;
            this.elapse = 0;
            this.enable = true;
        }

        public void Update(float deltaTime)
        {
            elapse += (deltaTime * 1000);
            // Fires once and then disarms; the elapsed time keeps growing while disarmed.
            if (enable &&  CheckTime() <= 0)
            {
                enable = false;
                if (onEvent != null)
                {
                    onEvent();
                }
            }
        }

        public double CheckTime()
        {
            return MilliSeconds - elapse;
        }
        public void Reset()
        {
            enable = true;
            elapse = 0;
        }
        public void Disable()
        {
            enable = false;
        }
    }

    public class NavegationTable<T>
    {
        public T CurrentValue;
        List<T> datas;
        int index;

        public NavegationTable(List<T> list){
            this.datas = list;
        }

        public NavegationTable()
        {
            this.datas = new List<T>();
        }

        public void Add(T val)
        {
            this.datas.Add(val);
        }

        public T Next()
        {
            // An empty list returns default(T) and leaves CurrentValue unchanged.
            if (datas.Count == 0)
                return default(T);

            // At the end, the stored list is reversed in place and walked again, so [a, b, c]
            // yields a, b, c, c, b, a, a, b. The list given to the constructor is reordered
            // itself.
            if (index >= datas.Count)
            {
                datas.Reverse();
                index = 0;
            }


            CurrentValue = datas[index++];

            return CurrentValue;
        }
    }
}
