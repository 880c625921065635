namespace BattleGame
{
}
