/*
 * Holds a balance reply: a required list pairing each wallet type with an integer amount, so a
 * reply without the list fails to deserialize.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using Newtonsoft.Json;

namespace Dramevio.Common.Requests.Remote
{
    public class WalletBalanceResponse : DataResponse 
	{
        [JsonProperty(Required = Required.Always)] public List<WalletBalanceRecord> walletBalanceTypes;

        public class WalletBalanceRecord
        {
            public int amount;
            public string walletType;
        }
    }
}
