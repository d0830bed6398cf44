// Stand-in for Mono.Android's binding glue and manifest constants: Android.Runtime (GeneratedEnum,
// ResourceIdManager), android.R.attr (Android.Resource.Attribute), android.Manifest.permission, and the
// namespaces Android.Util / Android.App.Roles the head imports without using.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int StateEnabled = 16842910;
            public const int StatePressed = 16842919;
        }
    }

    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string GetAccounts = "android.permission.GET_ACCOUNTS";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadContacts = "android.permission.READ_CONTACTS";
            public const string WriteContacts = "android.permission.WRITE_CONTACTS";
        }
    }
}

namespace Android.Util
{
    public class TypedValue : Java.Lang.Object { }
}

namespace Android.App.Roles
{
    public class RoleManager : Java.Lang.Object { }
}
