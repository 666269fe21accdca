// The lobby's level display: the slot HUD's LevelUI.
public class LobbyLevelUI : LevelUI
{
}
