/*
 * Measures milliseconds from Unity's realtime clock as a system time that never decreases, plus a
 * simulation time that leaves out periods spent stopped. Update adds real elapsed time; Run and
 * Stop fold paused spans into m_simOffset. BeginFrame turns this into a window from m_frameStart
 * to m_frameEnd, and AdvanceTo or AdvanceToEnd move simulation time through it. The clock starts
 * stopped.
 */
using System;
using UnityEngine;

namespace EvtaDor.Framework.Scheduler
{
	public class Clock
	{
		public Clock(UnityEngine.Logger logger)
		{
			Reset();
		}

		public void Reset()
		{
			m_running		= false;
			
			m_thisTime	= timeGetTime();
			m_lastTime	= m_thisTime;
			m_systemTime 	= 0;
			m_pauseTime		= 0;
			
			m_frameCount    = 0;
			m_frameStart	= 0;
			m_frameEnd		= 0;
			m_simTime		= 0;
			
			m_simOffset		= 0;		
		}
		
		public bool IsRunning()
		{
			return m_running;
		}

		public void Run()
		{
			if( ! m_running)
			{
				Update();
				// Stopping at system time 1000 and running again at 1500 adds 500, so frame ends
				// resume where they stopped.
				m_simOffset += m_systemTime - m_pauseTime; // add time spent on paused 
			}
			m_running = true;
		}
		
		public void Stop()
		{
			if(m_running)
			{
				Update();
				m_pauseTime = m_systemTime; // remember the last point at which we stopped, so if we resume later we can update sim offset
			}
			m_running = false;
		}
		
		public void Update()
		{
			long delta = 0;
			
			m_lastTime = m_thisTime;
			m_thisTime = timeGetTime();

            // A backwards step in real time adds nothing.
            if (m_thisTime < m_lastTime)
            {
                delta = 0;
            }
            else
            {
                delta = m_thisTime - m_lastTime;
            }
			
			// advance system clock 
			m_systemTime += delta;
		}
		
		public void BeginFrame()
		{
			m_frameCount++;
			Update();

			// While stopped only the frame count moves; window and simulation time stay frozen.
			if (m_running)
			{
				m_frameStart = m_frameEnd;
				m_frameEnd = m_systemTime - m_simOffset;
				m_simTime = m_frameStart;
			}
		}
		
		public long GetSystemTime()
		{
			Update();
			return m_systemTime;
		}
		
		public long GetTime()
		{
			return m_simTime;
		}

		public long GetFrame()
		{
			return m_frameCount;
		}
		
		public long GetFrameStart()
		{
			return m_frameStart;
		}
		
		public long GetFrameEnd()
		{
			return m_frameEnd;
		}
		
		public void AdvanceTo(long newTime)
		{
			if(m_running)
			{
				// Simulation time never moves backwards within a frame.
				if(newTime >= m_simTime)
				{ m_simTime = newTime; }
			}
		}

		public void AdvanceToEnd()
		{
			if(m_running)
			{
				m_simTime = m_frameEnd;
			}
		}

		
		
		private long	timeGetTime()
		{
			return (long)(UnityEngine.Time.realtimeSinceStartup * 1000.0);
		}
		
		private bool	m_running;
		
		private long	m_thisTime;
		private long	m_lastTime;
		private long	m_systemTime;
		private long	m_pauseTime;
		private long	m_frameCount;
		private long	m_frameStart;
		private long	m_frameEnd;
		private long	m_simTime;
		private long	m_simOffset;
	}
}
