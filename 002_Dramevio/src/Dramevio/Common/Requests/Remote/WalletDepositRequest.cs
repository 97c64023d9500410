/*
 * Sends a batch of wallet deposit records as one POST argument and reads the outcome as
 * WalletDepositResponse. The constructor copies the records into an array, and CollectPostArgs
 * calls GetEncoded. GetEncoded stamps each record with a SHA-1 checksum over its own fields,
 * serializes each record to a JSON string, then serializes the list of those strings inside an
 * object under walletDeposit. The list items in the result are therefore JSON text, not nested
 * objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dramevio.Common.Requests.Core;
using UnityEngine;

namespace Dramevio.Common.Requests.Remote
{
	public class WalletDepositRequest : SyncRequest<WalletDepositResponse> 
	{
		WalletDepositPost _postData;
		
		/// <summary>
		/// ToArray reads the sequence once here, so the set of records is fixed at construction,
		/// but their fields can still change before encoding.
		/// </summary>
		public WalletDepositRequest(IEnumerable<WalletDepositRecord> data)
		{
			_postData = new WalletDepositPost (data);
		}

        public override Dictionary<string, string> CollectPostArgs()
        {
            var headers = new Dictionary<string, string>();
           
            headers.Add("walletDeposit", _postData.GetEncoded());

            return headers;
        }

        public class WalletDepositPost
        {
            public WalletDepositRecord[] WalletDepositRecordsArray;

            public WalletDepositPost() {}

            public WalletDepositPost(IEnumerable<WalletDepositRecord> walletDepositRecords)
            {
                WalletDepositRecordsArray = walletDepositRecords.ToArray();
            }

            public string GetEncoded()
            {
                var data = new WalletDepositPostData();

                foreach (var item in WalletDepositRecordsArray)
                {
                    // The checksum is computed just before serializing, so it matches the field
                    // values actually sent.
                    item.CalcChecksum();

                    var record = Dramevio.Common.Utils.Json.SerializeToString(item, true);
                    data.walletDeposit.Add(record);
                }

                var json = Dramevio.Common.Utils.Json.SerializeToString(data, true);
                Debug.Log(json);
                return json;
            }

            public class WalletDepositPostData
            {
                public List<string> walletDeposit;

                public WalletDepositPostData()
                {
                    walletDeposit = new List<string>();
                }
            }
        }

        public class WalletDepositRecord
        {
            public string transactionId;
            public string deviceId;
            public long sendTimestamp;
            public string timezone;
            public string walletType;
            public string source;
            public string description;
            public int amount;

            [Newtonsoft.Json.JsonProperty]
            private string checksum;

            public WalletDepositRecord()
            {
            }

            /// <summary>
            /// Concatenates the fields in this fixed order with no separators; a null string adds
            /// nothing and amount 25 adds "25". It then hashes the UTF-8 bytes with SHA-1 and
            /// stores the 20-byte hash as 40 lowercase hex characters.
            /// </summary>
            public void CalcChecksum()
            {
                var builder = new StringBuilder();
                builder.Append(transactionId);
                builder.Append(deviceId);
                builder.Append(sendTimestamp);
                builder.Append(timezone);
                builder.Append(walletType);
                builder.Append(source);
                builder.Append(description);
                builder.Append(amount);

                var sha1 = new System.Security.Cryptography.SHA1Managed();
                byte[] hash = sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(builder.ToString()));
                checksum = string.Join(string.Empty, hash.Select(b => b.ToString("x2")).ToArray());
            }
        }
    }
}
