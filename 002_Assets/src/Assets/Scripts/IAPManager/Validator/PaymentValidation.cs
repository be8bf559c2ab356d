/*
 * Holds the result of a payment validation as plain settable properties. Lowercase description and
 * capitalized Description are two separate properties, because C# names are case-sensitive.
 */
using UnityEngine;

namespace Assets.Scripts.IAPManager.Validator
{
    public class PaymentValidation
    {
        public bool completed { get; set; }
        public int code { get; set; }
        public string description { get; set; }
        
        public bool Valid { get; set; }
        public string ValidationDate { get; set; }
        public string Description { get; set; }
    }
}
