/*
 * Developer control for the virtual currency named by currencyKey. Changes go through
 * MetagameSystem as a CurrencyChangeAction. The value read back afterwards is broadcast as both
 * int and string, and Start broadcasts the starting value.
 */
using HeliumMetagame;
using HeliumMetagame.Actions.DevActions;
using UnityEngine;
using RalneVia;
using Assets.Scripts.Utilities;

using HeliumMetagame.DataModels;

namespace Assets.Scripts.Metagame.DeveloperCheats
{
    public class ModifyPlayerCurrency : DJBehaviour
    {
        [SingletonRef]
        private MetagameSystem meta;

        [SerializeField]
        private string currencyKey;

        public IntEvent OnValueChange;

        public StringEvent OnValueChangeString;


        public void SetCurrency(int value, bool forceEvent = false)
        {
            // An equal value skips the action; forceEvent still rebroadcasts the current value.
            if (value != GetCurrency().value)
            {
                var actionCurrencyChange = new CurrencyChangeAction(this.currencyKey, value);
                meta.ExecuteAction(actionCurrencyChange);
                   Debug.Log("Currency changed, new value: " + GetCurrency().value.ToString());
                // The events carry the value read back after the action, not the requested one.
                OnValueChange.Invoke(GetCurrency().value);
                OnValueChangeString.Invoke(GetCurrency().value.ToString());
            }
            else if (forceEvent == true)
            {
                OnValueChange.Invoke(GetCurrency().value);
                OnValueChangeString.Invoke(GetCurrency().value.ToString());
            }
        }


        public void SetCurrency(string value)
        {
            if (int.TryParse(value, out int parsedValue))
            {
                this.SetCurrency(parsedValue);
            }
            else
            {
                // Unparsable text such as abc rebroadcasts the current value, forced because it
                // equals itself.
                this.SetCurrency(this.GetCurrency().value, true);
            }
        }


        public void IncreaseCurrency(int value)
        {
            // 100 plus 25 requests 125; a negative value lowers the currency. int addition wraps
            // on overflow.
            this.SetCurrency(value + this.GetCurrency().value);
        }


        public DInt GetCurrency()
        {
            return this.meta.Player.UserVirtualCurrency.Get(this.currencyKey);
        }

        private void Start()
        {
            OnValueChange.Invoke(this.GetCurrency().value);
            OnValueChangeString.Invoke(this.GetCurrency().value.ToString());
        }
    }
}
