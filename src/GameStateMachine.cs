public class GameState
{
	public bool IsTransitionComplete { get; private set; }

	public void TransitionComplete()
	{
		IsTransitionComplete = true;
	}
}

public class InitLoadingGameState : GameState
{
}

public class LobbyGameState : GameState
{
}

public class GameStateMachine
{
	static GameStateMachine instance;
	public static GameStateMachine Instance { get { if (instance == null) instance = new GameStateMachine(); return instance; } }

	GameLogic game;
	// The machine's way back: GameLogic raises OnGotoLobby (Escape, the menu's Map) and leaves through LoadLobby.
	public GameLogic Game { get { return game; } set { game = value; if (value != null) value.OnGotoLobby += delegate { value.LoadLobby(); }; } }
	LobbyLogic lobby;
	// A UserMod with a message raises ReloadLobby: the lobby shows the credits and exp it gave.
	public LobbyLogic Lobby { get { return lobby; } set { lobby = value; if (value != null) value.ReloadLobby += delegate { value.UpdateCredits(UserManager.Instance.User.Credits); value.UpdateExp(UserManager.Instance.User.Exp); }; } }
	public GameState CurrentState { get; set; }

	GameStateMachine()
	{
		CurrentState = new InitLoadingGameState();
	}

	public void TransitionTo(GameState state)
	{
		CurrentState = state;
	}
}
