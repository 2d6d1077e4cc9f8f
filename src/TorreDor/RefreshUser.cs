/*
 * Command with an injected return value, user, user-data service and level list, plus a static
 * lock object. Execute has an empty body, so running it changes nothing.
 */
using UnityEngine;
using strange.extensions.command.impl;
using Alsanor.Foundation.Json;
using Alsanor.ThreadSafe;

namespace TorreDor {
    public class RefreshUser : Command
    {
        public static object lockObj = new object();

        [Inject]
        public ReturnValue<bool> updatedData { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IUserDataService userDataService { get; set; }

        [Inject]
        public ILevelList levelList { get; set; }

        public override void Execute()
        {
        }
    }
}
