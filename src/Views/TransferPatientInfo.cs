using System;
using TorvaNia.Base.Models;

namespace TorvaNia.Base.Views
{
    public class TransferPatientInfo : BasePage
    {
        public TransferPatientInfo(TransferModel data) => throw new NotImplementedException("Transfer flow");
    }
}
