using System.Collections.Generic;

namespace EvtaDor.BanditCampaign {
	/// <summary>
	/// Manages the bandit node selection changes.
	/// </summary>
	public class BanditGraphSelection {
		
		public delegate void BanditNodeSelChanged(int nodeSel, bool isSelected);
		public event BanditNodeSelChanged OnBanditNodeSelChanged;
		private int selected;
		private BanditGraph graph;
		
		public BanditGraphSelection(BanditGraph graph)
		{
			this.graph = graph;
			refreshSelected();
		}

		public void refreshSelected()
		{
			List<BanditNode> nodes = graph.getGraph().getNodes();

			int firstLock = -1;
			bool bFound = false;
			for (int i = 0; i < nodes.Count; ++i)
			{
				if (!nodes[i].isLock() && nodes[i].getStars() == 0)
				{
					bFound = true;
					setSelected(i);
					break;
				}
				else if (firstLock == -1 && nodes[i].isLock() && !nodes[i].meetsStarsRequired())
				{
					firstLock = i;
				}

			}

			if (!bFound)
			{
				if (firstLock != -1)
				{
					setSelected(firstLock);
				}
				else 
				{
					//All stars were done
					setSelected(nodes.Count - 1);	
				}
			}
		}
		
		/// <summary>Gets the current bandit node selected.</summary>
		/// <returns>The current bandit node selected.</returns>
		public BanditNode getSelected(){
			return (BanditNode)graph.getNode(selected);
		}
		
		/// <summary>Gets the current bandit node selected index.</summary>
		/// <returns>The selected bandit node idx.</returns>
		public int getSelectedIdx(){
			return selected;
		}
		
		/// <summary>Determines wether any bandit node is selected</summary>
		/// <returns><c>true</c> if any bandit node is selected, <c>false</c> otherwise.</returns>
		public bool isAnySelected(){
			return selected != -1;
		}
		
		public void setSelected(int newSel){
			if (selected != newSel)
			{
				if (selected != -1)
				{
					if (OnBanditNodeSelChanged != null)
					 	OnBanditNodeSelChanged(selected, false);
                }

				selected = newSel;

				if (selected != -1)
				{
					if (OnBanditNodeSelChanged != null)
					 	OnBanditNodeSelChanged(selected, true);
                }
			}
		}

		public void dispose()
		{
			OnBanditNodeSelChanged = null;
		}
	}
}
