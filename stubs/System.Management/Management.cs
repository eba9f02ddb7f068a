// Stand-in for System.Management, the client of WMI: a Windows service that manages machines, and
// for which Mono throws NotImplementedException. Only the members that the snap-in calls. It
// answers for this machine alone: Win32_ComputerSystem is one instance, in no Windows domain, whose
// Domain is its workgroup (Environment.UserDomainName); this machine shares no folders, so
// Win32_Share has no instances; GetSecurityDescriptor cannot read a descriptor here, as Mono's
// GetAccessControl cannot, and returns a non-zero ReturnValue. A scope connects to this machine
// (".", "localhost" or its name) and to no other host. Property names match without regard to case.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ConnectionOptions
    {
        public TimeSpan Timeout { get; set; }
    }

    public class ManagementScope
    {
        private readonly string path;

        public ManagementScope(string path, ConnectionOptions options) { this.path = path; }

        public bool IsConnected { get; private set; }

        // The path is \\HOST\namespace.
        public void Connect()
        {
            string host = path.TrimStart('\\').Split('\\')[0];
            if (host != "." && !host.Equals("localhost", StringComparison.OrdinalIgnoreCase) && !host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Only this machine answers here, not " + host);
            IsConnected = true;
        }

        // Where no scope is given, the call is for this machine.
        internal static void Ensure(ManagementScope scope)
        {
            if (scope != null && !scope.IsConnected) scope.Connect();
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query) { ClassName = Regex.Match(query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value; }

        protected ObjectQuery() { }

        internal string ClassName { get; set; }
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string className) { ClassName = className; }
    }

    public class ManagementPath
    {
        public ManagementPath(string path) { Path = path; }

        internal string Path { get; private set; }
    }

    public class ObjectGetOptions
    {
        public ObjectGetOptions(object context, TimeSpan timeout, bool useAmendedQualifiers) { }
    }

    public class PropertyData
    {
        public object Value { get; internal set; }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData property;
                if (!properties.TryGetValue(propertyName, out property)) throw new ManagementException("Not found: " + propertyName);
                return property;
            }
        }

        internal void Set(string propertyName, object value) { properties[propertyName] = new PropertyData { Value = value }; }
    }

    public class ManagementBaseObject : IDisposable
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        public object this[string propertyName] { get { return Properties[propertyName].Value; } }

        public void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject
    {
        private readonly ManagementScope scope;
        private readonly ManagementPath path;

        internal ManagementObject() { }

        public ManagementObject(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
        {
            this.scope = scope;
            this.path = path;
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, object options)
        {
            ManagementScope.Ensure(scope);
            if (!path.Path.StartsWith("Win32_LogicalFileSecuritySetting.", StringComparison.OrdinalIgnoreCase) || methodName != "GetSecurityDescriptor")
                throw new ManagementException("Invalid method " + methodName + " of " + path.Path);
            ManagementBaseObject result = new ManagementBaseObject();
            result.Properties.Set("ReturnValue", 8u); // the descriptor cannot be read here
            return result;
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ManagementScope scope;
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ObjectQuery query) : this(null, query) { }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.scope = scope;
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            ManagementScope.Ensure(scope);
            ManagementObjectCollection found = new ManagementObjectCollection();
            switch (query.ClassName.ToLowerInvariant())
            {
                case "win32_computersystem":
                    ManagementObject computer = new ManagementObject();
                    computer.Properties.Set("PartOfDomain", false);
                    computer.Properties.Set("Domain", Environment.UserDomainName);
                    found.Add(computer);
                    break;
                case "win32_share":
                    break;
                default:
                    throw new ManagementException("Invalid class " + query.ClassName);
            }
            return found;
        }

        public void Dispose() { }
    }
}
