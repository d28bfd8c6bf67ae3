using System;

namespace Prot2D.Game
{
    // State of the connection to the game server (Client.Status)
    public class GameClientStatus
    {
        // Raised once before the client closes its connections (the application quits)
        public event Action OnGameClientIsAboutToDisconnect;

        private bool disconnecting;

        public void aboutToDisconnect()
        {
            if (disconnecting)
            {
                return;
            }
            disconnecting = true;
            if (OnGameClientIsAboutToDisconnect != null)
            {
                OnGameClientIsAboutToDisconnect();
            }
        }
    }
}
