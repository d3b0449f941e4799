using System;

namespace TorvaNia.Base.Services
{
    public static class RateApp
    {
        public static void ManageRating() => throw new NotImplementedException("Transfer flow");
    }
}
