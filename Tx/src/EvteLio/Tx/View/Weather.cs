/*
 * The two weather states that DayCycleWeatherToggler pairs with each day phase.
 */
namespace EvteLio.Tx.View
{
    public enum Weather
    {
        Sun,
        Rain
    }
}
