/*
 * Runs time-based and frame-based tasks from two singly linked lists, each sorted by the task's
 * next due value and driven by one Clock. Schedule creates and inserts a TaskInfo. ExecuteFrame
 * starts a clock frame and runs every due time task, then every due frame task, reinserting
 * repeating ones by period. Terminate only marks a task; SweepGarbage unlinks marked entries at
 * the end of each frame. A render task sits in its own slot with id 1 and is not run by
 * ExecuteFrame.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

namespace EvtaDor.Framework.Scheduler
{
	public class TaskInfo
	{
		/// <summary>
		/// Milliseconds of simulation time for time tasks and frame counts for frame tasks;
		/// duration holds the last allowed time, or 0 for no end.
		/// </summary>
		public struct Time
		{
			public long start;
			public long period;
			public long duration;
			public long last;
			public long next;
		}
        public ITask pTask;
        public TaskInfo pNext;
        public int status;
        public int id;
        public object pUser;
        public TaskInfo.Time time;
	}

	public class Scheduler
	{
		public const int m_fixedFrameDuration = 16;
		public const int RENDER_TASK_ID = 1;
		
		public Scheduler(UnityEngine.Logger logger)
		{
			m_pTaskList   = null;
			m_pFrameList   = null;
			renderTask = new TaskInfo ();
			renderTask.pTask = null;
		    // Ids start at 2 because 1 is reserved for the render task.
		    m_nextId	  = 1 + 1;
		    m_clock		  = new Clock(logger);
	    }
	    
	    public bool	IsRunning()
	    {
		    return m_clock.IsRunning();
	    }

	    public void Run()
	    {
		    m_clock.Run();
	    }

	    public void Stop()
	    {
		    m_clock.Stop();
	    }
	    
	    public Clock GetClock()
	    {
	    	return m_clock;
	    }
	    
	    /// <summary>
	    /// Keeps ascending order of time.next; a task equal to existing ones goes after them, so
	    /// ties run in insertion order.
	    /// </summary>
	    public void	InsertFrameTask(TaskInfo pTaskInfo)
	    {
		    if (m_pFrameList == null)
		    {
			    pTaskInfo.pNext = null;
			    m_pFrameList = pTaskInfo;
		    }
		    else if (m_pFrameList.time.next > pTaskInfo.time.next)
		    {
			    pTaskInfo.pNext = m_pFrameList;
			    m_pFrameList = pTaskInfo;
		    }
		    else
		    {
			    for (TaskInfo p = m_pFrameList; p != null; p = p.pNext)
			    {
				    if (p.pNext == null)
				    {
					    pTaskInfo.pNext = null;
					    p.pNext = pTaskInfo;
					    break;
				    }
				    else if (p.pNext.time.next > pTaskInfo.time.next)
				    {
					    pTaskInfo.pNext = p.pNext;
					    p.pNext = pTaskInfo;
					    break;
				    }
			    }
		    }
	    }
	    
	    /// <summary>
	    /// Same sorted insert as InsertFrameTask, on the time list.
	    /// </summary>
	    public void InsertTimeTask(TaskInfo pTaskInfo)
	    {
		    if (m_pTaskList == null)
		    {
			    pTaskInfo.pNext = null;
			    m_pTaskList = pTaskInfo;
		    }
		    else if (m_pTaskList.time.next > pTaskInfo.time.next)
		    {
			    pTaskInfo.pNext = m_pTaskList;
			    m_pTaskList = pTaskInfo;
		    }
		    else
		    {
			    for (TaskInfo p = m_pTaskList; p != null; p = p.pNext)
			    {
				    if (p.pNext == null)
				    {
					    pTaskInfo.pNext = null;
					    p.pNext = pTaskInfo;
					    break;
				    }
				    else if (p.pNext.time.next > pTaskInfo.time.next)
				    {
					    pTaskInfo.pNext = p.pNext;
					    p.pNext = pTaskInfo;
					    break;
				    }
			    }
		    }
	    }
	    
	    /// <summary>
	    /// Pops the head only if its next frame is at or before the current frame count, else
	    /// yields null; the popped entry is unlinked so it can be reinserted.
	    /// </summary>
	    public void GetNextFrameTask(ref TaskInfo ppTaskInfo)
	    {
		    TaskInfo p = m_pFrameList;
		    if (p != null && p.time.next <= m_clock.GetFrame())
		    {
			    m_pFrameList = p.pNext;
                p.pNext = null;
                ppTaskInfo = p;
		    }
		    else
		    {
			    ppTaskInfo = null;
		    }

	    }
	    
	    /// <summary>
	    /// A time task is due when its next time is at or before the end of the current frame
	    /// window.
	    /// </summary>
	    public void GetNextTimeTask(ref TaskInfo ppTaskInfo)
	    {
		    TaskInfo p = m_pTaskList;
		    if (p != null && p.time.next <= m_clock.GetFrameEnd())
		    {
			    m_pTaskList = p.pNext;
                p.pNext = null;
                ppTaskInfo = p;
		    }
		    else
		    {
			    ppTaskInfo = null;
		    }
	    }
        
		/// <summary>
		/// start -1 means now: the current frame for frame tasks, the frame end for time tasks. The
		/// id comes back through pID; the return value is a status code.
		/// </summary>
		public int Schedule(TaskType type, long start, int period, int duration, ITask pTask, object pUser, ref int pID)
		{
		    if (start == -1)
		    {
				if (type == TaskType.TASK_FRAME)
				    start = m_clock.GetFrame();
				else
				    start = m_clock.GetFrameEnd();
		    }

		    // A render task replaces any earlier one and never enters a list.
		    if (type == TaskType.TASK_RENDER)
		    {
				renderTask.pTask = pTask;
				renderTask.pUser = pUser;
				renderTask.id = RENDER_TASK_ID;
				return RENDER_TASK_ID;
			}
		    else
		    {
				TaskInfo pInfo = new TaskInfo();
				if (pInfo != null)
				{
					// A period of 0 would keep a repeating task due at the same time, so
					// ExecuteFrame would never leave that frame.
					if (period == 0)
					{
						throw new ArgumentException("Period= 0 not allowed(endless loop)");
					}
	
					pInfo.pTask = pTask;
					pInfo.pNext = m_pTaskList;
					pInfo.status = TaskStatus.IDLE;
				    pInfo.id = m_nextId++; pID = pInfo.id;
					pInfo.pUser = pUser;
					pInfo.time.start = start;
					pInfo.time.period = period;
					// Start 100 and duration 50 give a last time of 149; with period 16 the task
					// runs at 100, 116, 132 and 148, then stops as 164 exceeds 149.
					if (duration == 0)
					{
					    pInfo.time.duration = 0;
					}
					else
					{
						pInfo.time.duration = start + duration - 1;
					}
				
					pInfo.time.next = start;
				
					if (type == TaskType.TASK_TIME)
					{
						InsertTimeTask(pInfo);
					}
					else if (type == TaskType.TASK_FRAME)
					{
						InsertFrameTask(pInfo);
					}
                    
					return TaskStatus.SUCCEED;
				}
				else
				{
					return TaskStatus.FAILED;
				}
			}
		}
        
		/// <summary>
		/// Entries stay linked until SweepGarbage. The running task is already popped off its list,
		/// hence the separate check of curTaskInfo.
		/// </summary>
		public void	Terminate(int id)
		{
            bool found = false; // in case task is cancelled multiple times
			if (id == RENDER_TASK_ID)
			{
				renderTask.pTask = null;
                found = true;
            }
            
			if (curTaskInfo != null && curTaskInfo.id == id)
			{
				curTaskInfo.status = TaskStatus.TERMINATED;
                found = true;
            }
            
            for (TaskInfo p = m_pTaskList; p != null && found == false; p = p.pNext)
            {
                if (p.id == id)
                {
                    p.status = TaskStatus.TERMINATED;
                    found = true;
                    break;
                }
            }
            for (TaskInfo p = m_pFrameList; p != null && found == false; p = p.pNext)
            {
                if (p.id == id)
                {
                    p.status = TaskStatus.TERMINATED;
                    found = true;
                    break;
                }
            }
        }
        
		/// <summary>
		/// Unlinks every terminated entry from both lists, moving the head when leading entries go.
		/// </summary>
		public void	SweepGarbage()
		{
			TaskInfo p = m_pTaskList;
			TaskInfo prev = null;
			while (p != null)
			{
				if (p.status == TaskStatus.TERMINATED)
				{
					TaskInfo pDel = p;
					p = p.pNext;
					if (pDel == m_pTaskList)
					{
						m_pTaskList = p;
					}
					else
					{
						prev.pNext = p;
					}
				}
				else
				{
					prev = p;
					p = p.pNext;
				}
			}

			p = m_pFrameList;
			prev = null;
			while (p != null)
			{
				if (p.status == TaskStatus.TERMINATED)
				{
					TaskInfo pDel = p;
					p = p.pNext;
					if (pDel == m_pFrameList)
					{
						m_pFrameList = p;
                            
					}
					else
					{
						prev.pNext = p;
					}
				}
				else
				{
					prev = p;
					p = p.pNext;
				}
			}
		}
        
		/// <summary>
		/// Terminated tasks are dropped by not reinserting them. Each time task sees its own
		/// scheduled time through GetTime, and a short period can run it several times in one frame
		/// until its next time passes the frame end. Frame tasks all see the frame end.
		/// </summary>
		public int ExecuteFrame()
		{
			m_clock.BeginFrame();

			curTaskInfo = null;
			// Process time-based tasks
			GetNextTimeTask(ref curTaskInfo);
			while (curTaskInfo != null)
			{
				if (curTaskInfo.status != TaskStatus.TERMINATED)
				{
				    m_clock.AdvanceTo(curTaskInfo.time.next);
				    curTaskInfo.pTask.Execute(curTaskInfo.id, m_clock.GetTime(), curTaskInfo.pUser);
				
					if (curTaskInfo.status != TaskStatus.TERMINATED)
					{
						curTaskInfo.time.last = curTaskInfo.time.next;
						curTaskInfo.time.next += curTaskInfo.time.period;
			
						if ((curTaskInfo.time.duration == 0) || (curTaskInfo.time.duration >= curTaskInfo.time.next))
						{
							InsertTimeTask(curTaskInfo);
						}
					}
				}
				
				GetNextTimeTask(ref curTaskInfo);
			}
			
			m_clock.AdvanceToEnd();
	    
			// Process frame-based tasks
			curTaskInfo = m_pFrameList;
			GetNextFrameTask(ref curTaskInfo);
			while (curTaskInfo != null)
			{
				if (curTaskInfo.status != TaskStatus.TERMINATED)
				{
				    curTaskInfo.pTask.Execute(curTaskInfo.id, m_clock.GetTime(), curTaskInfo.pUser);
	    
					if (curTaskInfo.status != TaskStatus.TERMINATED)
					{
						curTaskInfo.time.last = curTaskInfo.time.next;
						curTaskInfo.time.next += curTaskInfo.time.period;
						
						if ((curTaskInfo.time.duration == 0) || (curTaskInfo.time.duration >= curTaskInfo.time.next))
						{
						    InsertFrameTask(curTaskInfo);
						}
					}
				}
				
			    GetNextFrameTask(ref curTaskInfo);
			}

			curTaskInfo = null;						
			SweepGarbage();
		
			return ResultCode.OK;
		}
        
        /// <summary>
        /// Collects one line per time task into a StringBuilder.
        /// </summary>
        public void printTaskInfolist() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            TaskInfo t1 = m_pTaskList;
            int i = 0;
            while(t1 != null) {
                sb.Append(t1 + "           ").AppendLine(t1.pTask.ToString());
                t1 = t1.pNext;
                ++i;
            }
        }

		private TaskInfo renderTask=null;
		private TaskInfo m_pTaskList;
		private TaskInfo m_pFrameList;
		private TaskInfo curTaskInfo;
		private int		m_nextId;
		private Clock	m_clock;
	};
}
