/*
 * Holds the two players of a session in slots indexed by player id and keeps each player's
 * opponent link current. It also tracks which slot defends on the battle map, and the attacker is
 * the other slot. It also owns the replay media and the game state loader.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class DataPersistent : Singleton<DataPersistent>
{
	public static bool mainPlayer(int playerId)
	{
		return playerId == MAIN_PLAYER;
	}
	
	public delegate void PlayerLoaded(Player p, bool mainP);

	private int defenderIdx;

	private Player[] players;
	private GameStateLoader gameStateLoader;
	private Prot2D.Replay.Media media  = new Prot2D.Replay.DefaultMedia();

	public const int MAIN_PLAYER = 0;
	public const int OTHER_PLAYER = 1; 
	
	public event PlayerLoaded OnPlayerWasLoaded;
	
	public DataPersistent(){
		players = new Player[2];
		gameStateLoader = new GameStateLoader(this);
	}
	
	/// <summary>
	/// The player id must be 0 or 1. A player already in that slot is disposed before the new one
	/// is stored; opponents are then relinked and OnPlayerWasLoaded is raised.
	/// </summary>
	public void setPlayer(Player player){ 
		player.setDataP(this);
		int pid = player.getPlayerId();
		if(players[pid] != null)
		{
			players[pid].dispose();
		}
		players[pid] = player;

		updateOpponents();
		if(OnPlayerWasLoaded != null)
		{
			OnPlayerWasLoaded(player, player.isMainPlayer());
		}
	}

	/// <summary>
	/// Either slot may still be empty, in which case null is passed as the opponent.
	/// </summary>
	private void updateOpponents()
	{
		if(players[DataPersistent.MAIN_PLAYER] != null)
		{
			players[DataPersistent.MAIN_PLAYER].setOpponent(players[DataPersistent.OTHER_PLAYER]);
		}
		if(players[DataPersistent.OTHER_PLAYER] != null)
		{
			players[DataPersistent.OTHER_PLAYER].setOpponent(players[DataPersistent.MAIN_PLAYER]);
		}
	}
	
	public Player getOtherPlayer(){
		return players[OTHER_PLAYER];
	}

	public Player getMainPlayer()
	{
		if(players == null)
		{
			return null;
		}
		return players[MAIN_PLAYER];
	}

	public Player getDefender()
	{
		return players[defenderIdx];
	}

	public Player getAttacker()
	{
		// With two slots, a defender at 0 gives an attacker at 1, and the reverse.
		return players[players.Length - 1 - defenderIdx];
	}

	public void updatePlayerOfTheBattleMap(bool isVillage)
	{
		defenderIdx = isVillage ? DataPersistent.MAIN_PLAYER : DataPersistent.OTHER_PLAYER;
	}

	public void setAttacker (int playerId)
	{
		// For example, setAttacker(1) sets defenderIdx to 0.
		defenderIdx = players.Length - 1 - playerId;
	}

	public void setMedia(Prot2D.Replay.Media media)
	{
		// The previous media is disposed before it is replaced.
		if (this.media != null)
		{
			this.media.dispose ();
		}

		this.media = media;
	}

	public Prot2D.Replay.Media getMedia ()
	{
		return this.media;
	}

	/// <summary>
	/// Drops all event subscribers and disposes both players; the media is not disposed here.
	/// </summary>
	public void dispose()
	{
		OnPlayerWasLoaded = null;
		if(players[0] != null)
		{
			players[0].dispose();
		}
		if(players[1] != null)
		{
			players[1].dispose();
		}
	}
	
	public Player[] getPlayers()
	{
		return players;
	}

	public GameStateLoader getGameStateLoader()
	{
		return gameStateLoader;
	}
}
