/*
 * Carries a boolean login state through one public, assignable delegate field.
 */
using System;

namespace XOApp
{
    public class AppMessagingService
    {
        public AppMessagingService()
        {
            
        }
        public Action<bool> LoginStateChanged;
    }
}
