/*
 * Runs a replay clock as a repeating scheduler task: play zeroes the elapsed time and registers
 * the task, and each run adds dt to elapsed and calls the overridable step once per unit of
 * forward speed, skipping every step while paused. Speed changes alter only how many steps each
 * run makes, since the interval and dt are fixed at registration. stop and dispose cancel the
 * task.
 */
using UnityEngine;
using EvtaDor.Framework.Scheduler;

namespace Prot2D.Replay
{
    public class Media : ITask
    {
        public const int MAX_PLAY_FOWARD_DEFAULT = 4;

        /// <summary>
        /// Steps run per scheduler tick; playFoward doubles it up to maxPlayForward, then wraps
        /// back to 1.
        /// </summary>
        private int forwardSpeed;
        /// <summary>
        /// Integer division, so this is 16 ms rather than 16.67.
        /// </summary>
        private const int msPerFrame = 1000/60;

        private int forwardSpeedOnPaused = 0;

        protected float elapsed;
        protected float dt;
        protected float defaultDt;

        /// <summary>
        /// Zero means no task is registered; Schedule writes the id through its ref argument.
        /// </summary>
        private int scheduleId;
        private byte maxPlayForward;

        private bool paused;

        public Media()
        {
            maxPlayForward = MAX_PLAY_FOWARD_DEFAULT;
            forwardSpeed = 1;
        }
        public Media(byte maxPlayFoward)
        {
            maxPlayForward = maxPlayFoward;
            forwardSpeed = 1;
        }
        void ITask.Execute(int id, long time, object arg)
        {
            int i = paused == false ? forwardSpeed : 0;
            while (i-- > 0)
            {
                elapsed += dt;
                step();
            }
        }
        private void scheduleUpdate()
        {
            if (scheduleId == 0)
            {
                // Reached from play with speed 1, so dt is 16 / 1 / 1000 = 0.016 seconds.
                dt = msPerFrame / forwardSpeed / 1000f;
                defaultDt = dt;
                SingletonMono<SchedulerMono>.Instance.getScheduler().Schedule(TaskType.TASK_TIME, -1, msPerFrame / forwardSpeed, 0, this, null, ref scheduleId);
            }
        }
        private void unScheduleUpdate()
        {
            if (scheduleId != 0)
            {
                SingletonMono<SchedulerMono>.Instance.getScheduler().Terminate(scheduleId);
                scheduleId = 0;
            }
        }
        public void play()
        {
            forwardSpeed = 1;
            elapsed = 0;
            scheduleUpdate();
        }
        protected virtual void step()
        {

        }
        public void stop()
        {
            forwardSpeed = 1;
            unScheduleUpdate();
        }
        public int playFoward()
        {
            // With the default maximum of 4 the speed cycles 1, 2, 4, 1.
            forwardSpeed = (forwardSpeed * 2) <= maxPlayForward ? (forwardSpeed * 2) : 1;
            onSpeedChanged(forwardSpeed);
            return forwardSpeed;
        }

        protected virtual void onSpeedChanged(int speed)
        {

        }
        public void setForwardSpeed(float mult)
        {
            // Multipliers below 0.09 pause stepping; the new dt comes from Unity's Time.timeScale,
            // not from mult.
            if (mult < 0.09)
            {
                pause(true);
            }
            else { pause(false); }

            dt = defaultDt * Time.timeScale;
        }
        public float getForwardSpeed()
        {
            return forwardSpeed;
        }
        public void pause(bool pause)
        {
            if (pause == true)
            {
                paused = true;
            }
            else
            {
                paused = false;
            }
        }
        public bool isPause()
        {
            return paused;
        }
        public void setElapsed(float elapsed)
        {
            this.elapsed = elapsed;
        }
        public float getElapsed()
        {
            return elapsed;
        }
        public float getDt()
        {
            return dt;
        }
        public virtual void dispose()
        {
            this.stop();
        }
    }
}
