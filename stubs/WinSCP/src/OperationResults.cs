// Stand-in for the WinSCP .NET library (not served by any registry): what a transfer or removal
// gives back. A failure is kept, not thrown, until Check() is called.
using System;
using System.Collections.Generic;

namespace WinSCP
{
    public class OperationResultBase
    {
        private readonly List<Exception> failures = new List<Exception>();

        public bool IsSuccess => failures.Count == 0;

        public void Check()
        {
            if (!IsSuccess) throw failures[0];
        }

        internal void AddFailure(Exception failure)
        {
            failures.Add(failure);
        }
    }

    public class TransferOperationResult : OperationResultBase
    {
    }

    public class RemovalOperationResult : OperationResultBase
    {
    }
}
