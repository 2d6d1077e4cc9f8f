/*
 * Serializable bag of public integer counters for gold, ruby and coin. It holds running totals,
 * current amounts and deltas, each split into free and paid, plus a handlerNam string that starts
 * empty.
 */
using System;
using UnityEngine;


namespace Pitaya.Services
{
    [Serializable]
    public class EcnomicLawData
    {
        public int total_gold;
        public int total_free_gold;
        public int total_pay_gold;
        public int total_ruby;
        public int total_free_ruby;
        public int total_pay_ruby;
        public int gold;
        public int free_gold;
        public int pay_gold;
        public int ruby;
        public int free_ruby;
        public int pay_ruby;
        public int delta_free_ruby;
        public int delta_ruby;
        public int delta_free_coin;
        public int delta_coin;
        public string handlerNam = "";
    }

}
