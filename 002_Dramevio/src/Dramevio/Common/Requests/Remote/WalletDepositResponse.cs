/*
 * Holds a deposit reply: a result for each transaction id, giving the wallet's balance plus an
 * error code and text; the list is not marked required.
 */
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using Newtonsoft.Json;

namespace Dramevio.Common.Requests.Remote
{
    public class WalletDepositResponse : DataResponse 
	{
		public List<TransactionResult> walletDeposit;

		public class TransactionResult
		{
			public int balance;
			public int errorCode;
			public string errorDescr;
			public string transactionId;
			public string walletType;
		}
	}
}
