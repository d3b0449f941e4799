using System;
using TorvaNia.Base.Models;

namespace TorvaNia.Base.Views
{
    public class TransferInfoReview : BasePage
    {
        public TransferInfoReview(TransferModel data) => throw new NotImplementedException("Transfer flow");
    }
}
