/*
 * One showdown the main player joined: its data (ShowdownLogData: state 0 = waiting for players, 1 = started,
 * 2 = finished; open positions; the rivals attacked) and the number of players it takes, from the bracket's
 * ShowdownModel row. Showdown updates Data as the server's answers arrive; PropertyChanged ("Data") follows.
 */
using System.ComponentModel;
using SimpleJSON;

public class ShowdownLog : INotifyPropertyChanged
{
	public const int STATE_WAITING = 0;
	public const int STATE_STARTED = 1;
	public const int STATE_FINISHED = 2;

	// Players of a showdown whose bracket has no row
	public const int DEFAULT_MAX_PLAYERS = 8;

	public event PropertyChangedEventHandler PropertyChanged;

	private ShowdownLogData _data;

	public ShowdownLog(ShowdownLogData data)
	{
		_data = data;
	}

	public ShowdownLog(JSONNode node)
	{
		_data = new ShowdownLogData();
		_data.Read(node);
	}

	public ShowdownLogData Data
	{
		get { return _data; }
	}

	public int MaxPlayers
	{
		get
		{
			ShowdownModel model = findBracket(_data.Bracket);
			return model != null && model.MaxShowdownPlayers > 0 ? model.MaxShowdownPlayers : DEFAULT_MAX_PLAYERS;
		}
	}

	public bool IsWaitingForPlayers
	{
		get { return _data.State == STATE_WAITING; }
	}

	public bool IsStarted
	{
		get { return _data.State >= STATE_STARTED; }
	}

	public bool IsFinished
	{
		get { return _data.State >= STATE_FINISHED; }
	}

	// The bracket's row (null when the bracket or the showdown table is unknown)
	public static ShowdownModel findBracket(string bracket)
	{
		if (string.IsNullOrEmpty(bracket) || BaseModel<ShowdownModel>.getAllExcelRows() == null)
		{
			return null;
		}
		return BaseModel<ShowdownModel>.FindByName(bracket, 1);
	}

	// Takes in the showdown as the server answered it (same id)
	public void update(JSONNode node)
	{
		ShowdownLogData data = new ShowdownLogData();
		data.Read(node);
		_data = data;
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs("Data"));
		}
	}
}
