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

	public GameLogic Game { get; set; }
	public LobbyLogic Lobby { get; set; }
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
