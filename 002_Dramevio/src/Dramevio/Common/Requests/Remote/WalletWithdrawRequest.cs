/*
 * Sends a batch of wallet withdrawal records as one POST argument and reads the outcome as
 * WalletWithdrawResponse. The constructor copies the records into an array, and CollectPostArgs
 * calls GetEncoded. GetEncoded stamps each record with a SHA-1 checksum over its own fields,
 * serializes each record to a JSON string, then serializes the list of those strings inside an
 * object under walletWithdraw. The list items in the result are therefore JSON text, not nested
 * objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dramevio.Common.Requests.Core;
using UnityEngine;

namespace Dramevio.Common.Requests.Remote
{
	public class WalletWithdrawRequest : SyncRequest<WalletWithdrawResponse> 
	{
		WalletWithdrawPost _postData;
		
		/// <summary>
		/// ToArray reads the sequence once here, so the set of records is fixed at construction,
		/// but their fields can still change before encoding.
		/// </summary>
		public WalletWithdrawRequest(IEnumerable<WalletWithdrawRecord> data)
		{
			_postData = new WalletWithdrawPost (data);
		}

        public override Dictionary<string, string> CollectPostArgs()
        {
            var headers = new Dictionary<string, string>();
           
            headers.Add("walletWithdraw", _postData.GetEncoded());

            return headers;
        }

        public class WalletWithdrawPost
        {
            public WalletWithdrawRecord[] WalletWithdrawRecordsArray;

            public WalletWithdrawPost() {}

            public WalletWithdrawPost(IEnumerable<WalletWithdrawRecord> walletWithdrawRecords)
            {
                WalletWithdrawRecordsArray = walletWithdrawRecords.ToArray();
            }

            public string GetEncoded()
            {
                var data = new WalletWithdrawPostData();

                foreach (var item in WalletWithdrawRecordsArray)
                {
                    // The checksum is computed just before serializing, so it matches the field
                    // values actually sent.
                    item.CalcChecksum();

                    var record = Dramevio.Common.Utils.Json.SerializeToString(item, true);
                    data.walletWithdraw.Add(record);
                }

                var json = Dramevio.Common.Utils.Json.SerializeToString(data, true);
                Debug.Log(json);
                return json;
            }

            public class WalletWithdrawPostData
            {
                public List<string> walletWithdraw;

                public WalletWithdrawPostData()
                {
                    walletWithdraw = new List<string>();
                }
            }
        }

        public class WalletWithdrawRecord
        {
            public string transactionId;
            public string deviceId;
            public long sendTimestamp;
            public string timezone;
            public string walletType;
            public string destination;
            public string description;
            public int amount;

            [Newtonsoft.Json.JsonProperty]
            private string checksum;

            public WalletWithdrawRecord()
            {
            }

            /// <summary>
            /// Concatenates the fields in this fixed order with no separators, using destination
            /// where deposits use source; a null string adds nothing and amount 25 adds "25". It
            /// then hashes the UTF-8 bytes with SHA-1 and stores the hash as 40 lowercase hex
            /// characters.
            /// </summary>
            public void CalcChecksum()
            {
                var builder = new StringBuilder();
                builder.Append(transactionId);
                builder.Append(deviceId);
                builder.Append(sendTimestamp);
                builder.Append(timezone);
                builder.Append(walletType);
                builder.Append(destination);
                builder.Append(description);
                builder.Append(amount);

                var sha1 = new System.Security.Cryptography.SHA1Managed();
                byte[] hash = sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(builder.ToString()));
                checksum = string.Join(string.Empty, hash.Select(b => b.ToString("x2")).ToArray());
            }
        }
    }
}
