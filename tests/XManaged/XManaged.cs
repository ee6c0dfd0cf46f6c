/*
 * An extension that, when registered, prints whether it could also claim the s3eDevice name, then
 * registers itself under XManaged.
 */
using System;
using s3e_native;

namespace XManaged
{
    public class XManaged : IManagedS3EEDKAPI
    {
        public bool ExtRegister(IS3EAPIManager apiManager, object mainPage)
        {
            Console.WriteLine("XManaged registers s3eDevice: " + apiManager.RegisterManagedAPI("s3eDevice", this));
            return apiManager.RegisterManagedAPI("XManaged", this);
        }
    }
}
