/*
 * Shows or hides its game object for the current time of day and weather, using one inspector flag
 * for each of the eight pairs of DayCycle phase and Weather value. Toggle checks the pairs one by
 * one. At the first pair that matches and has its flag set, it activates the object and returns
 * true. Otherwise it deactivates the object and returns false, so the result always matches the
 * object's new active state.
 */
using UnityEngine;

namespace EvteLio.Tx.View
{
    public class DayCycleWeatherToggler : MonoBehaviour
    {
        /// <summary>
        /// Every flag defaults to true, so an unconfigured component stays visible in every time
        /// and weather.
        /// </summary>
        public bool showAtDawnSun = true;
        public bool showAtDawnRain = true;
        public bool showAtDaySun = true;
        public bool showAtDayRain = true;
        public bool showAtDuskSun = true;
        public bool showAtDuskRain = true;
        public bool showAtNightSun = true;
        public bool showAtNightRain = true;

        public bool Toggle(DayCycle timeOfDay, Weather weather)
        {
            if (timeOfDay == DayCycle.Dawn &&
                weather == Weather.Sun && showAtDawnSun)
            {
                gameObject.SetActive(true);
                return true;
            }
            if (timeOfDay == DayCycle.Day &&
                weather == Weather.Sun && showAtDaySun)
            {
                gameObject.SetActive(true);
                return true;
            }
            if (timeOfDay == DayCycle.Dusk &&
                weather == Weather.Sun && showAtDuskSun)
            {
                gameObject.SetActive(true);
                return true;
            }
            if (timeOfDay == DayCycle.Night &&
                weather == Weather.Sun && showAtNightSun)
            {
                gameObject.SetActive(true);
                return true;
            }
            
            if (timeOfDay == DayCycle.Dawn &&
                weather == Weather.Rain && showAtDawnRain)
            {
                gameObject.SetActive(true);
                return true;
            }
            if (timeOfDay == DayCycle.Day &&
                weather == Weather.Rain && showAtDayRain)
            {
                gameObject.SetActive(true);
                return true;
            }
            if (timeOfDay == DayCycle.Dusk &&
                weather == Weather.Rain && showAtDuskRain)
            {
                gameObject.SetActive(true);
                return true;
            }
            if (timeOfDay == DayCycle.Night &&
                weather == Weather.Rain && showAtNightRain)
            {
                gameObject.SetActive(true);
                return true;
            }


            // Reached when the matching pair's flag is off: for example, Night with Rain and
            // showAtNightRain false hides the object and returns false.
            gameObject.SetActive(false);
            return false;
        }
    }
}
