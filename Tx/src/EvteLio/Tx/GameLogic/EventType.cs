/*
 * Lists the kinds of game event, from zone entry and sector loading to battle end.
 */
namespace EvteLio.Tx.GameLogic
{
    public enum EventType
    {
        OnZoneEnter,
        OnActivate,
        OnGameStart,
        OnSectorLoad,
        OnSectorUnload,
        OnSectorClear,
        OnUnitKilled,
        OnGameLoad,
        OnNewGame,
        OnBattleEnd
    }
}
