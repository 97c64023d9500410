/*
 * Builds a synchronous wallet-balance query whose only GET argument lists the wallet types wanted;
 * the reply is read as WalletBalanceResponse.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
	public class WalletBalanceRequest : SyncRequest<WalletBalanceResponse>
    {
        private List<string> _wallets;

		public WalletBalanceRequest(List<string> wallets)
        {
            _wallets = wallets;
        }

        public override Dictionary<string, string> CollectGetArgs ()
        {
            var headers = new Dictionary<string, string>();

            // The types are joined with commas, so ["a","b"] becomes "a,b"; an empty list sends an
            // empty string, and a null list throws here.
            headers.Add("walletBalanceTypes", string.Join(",", _wallets.ToArray()));

            return headers;
        }
    }
}
