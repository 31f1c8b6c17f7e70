/*
 * Wraps a service call's outcome: a success flag, the data, reason and error details, and an
 * optional execution time. ToReceipts always returns exactly one receipt, with ResultReason "OK"
 * on success or ReasonMessage otherwise, and ExecutionTime as total seconds in text. Data and
 * Errors are not carried into the receipt.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.ApiContracts
{
	public class ServiceResult<T>
	{
		public bool Success { get; set; }

		public T Data { get; set; }

		public int ReasonCode { get; set; }

		public string ReasonMessage { get; set; }

		public string ErrorMessage { get; set; }

		public Dictionary<string, List<string>> Errors { get; set; }

		public TimeSpan? ExecutionTime { get; set; }



		public IEnumerable<ReceiptStructure> ToReceipts()
		{
			var receipts = new List<ReceiptStructure>();

			var r = new ReceiptStructure();

			if(Success)
				r.ResultReason = "OK";

			r.ResultCode = ReasonCode;
			if(!Success) r.ResultReason = ReasonMessage;
			r.ResultDetail = ErrorMessage;
			if (ExecutionTime.HasValue)
			{
				r.ExecutionTime = ExecutionTime.Value.TotalSeconds.ToString();
			}

			receipts.Add(r);

			return receipts;
		}
	}
}
