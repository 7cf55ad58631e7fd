/*
 * Settings for one customer quiz, read by ItemSettings when it builds items and prices. Nonzero
 * Price1 to Price3 fix the prices. Otherwise ItemCount prices are drawn between MinPrice and
 * MaxPrice, and ModeAdd can override all but the first.
 */
using UnityEngine;
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.Customer_Quiz
{
    public class CustomerQuizConfig : ActivityQuizConfig
    {
        public int ItemCount
        {
            get;
            set;
        }

        public float MinPrice
        {
            get;
            set;
        }

        public float MaxPrice
        {
            get;
            set;
        }

        public int Price1
        {
            get;
            set;
        }

        public int Price2
        {
            get;
            set;
        }

        public int Price3
        {
            get;
            set;
        }

        public string CustomerPays
        {
            get;
            set;
        }

        public string ModeAdd
        {
            get;
            set;
        }

        public CustomerQuizConfig() : base()
        {
            // With Normal, every drawn price stays as drawn.
            ModeAdd = "Normal";
        }
    }
}
