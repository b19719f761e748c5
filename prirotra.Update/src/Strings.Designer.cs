namespace prirotra.Update
{
    using System.Globalization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute( "System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0" )]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    class Strings
    {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" )]
        internal Strings()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute( global::System.ComponentModel.EditorBrowsableState.Advanced )]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ( ( resourceMan == null ) ) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager( "prirotra.Update.Strings", typeof( Strings ).Assembly );
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute( global::System.ComponentModel.EditorBrowsableState.Advanced )]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string OperationName_DetermineTargetVersion_CheckNeed
        {
            get
            {
                return ResourceManager.GetString( "OperationName_DetermineTargetVersion_CheckNeed", resourceCulture );
            }
        }

        internal static string OperationName_DetermineTargetVersion_Done
        {
            get
            {
                return ResourceManager.GetString( "OperationName_DetermineTargetVersion_Done", resourceCulture );
            }
        }

        internal static string OperationName_DetermineTargetVersion_Failed
        {
            get
            {
                return ResourceManager.GetString( "OperationName_DetermineTargetVersion_Failed", resourceCulture );
            }
        }

        internal static string OperationName_DetermineTargetVersion_Start
        {
            get
            {
                return ResourceManager.GetString( "OperationName_DetermineTargetVersion_Start", resourceCulture );
            }
        }

        internal static string OperationName_ReplaceCurrent_DeletingPrevious
        {
            get
            {
                return ResourceManager.GetString( "OperationName_ReplaceCurrent_DeletingPrevious", resourceCulture );
            }
        }

        internal static string OperationName_ReplaceCurrent_Done
        {
            get
            {
                return ResourceManager.GetString( "OperationName_ReplaceCurrent_Done", resourceCulture );
            }
        }

        internal static string OperationName_ReplaceCurrent_Downloading
        {
            get
            {
                return ResourceManager.GetString( "OperationName_ReplaceCurrent_Downloading", resourceCulture );
            }
        }

        internal static string OperationName_ReplaceCurrent_Replacing
        {
            get
            {
                return ResourceManager.GetString( "OperationName_ReplaceCurrent_Replacing", resourceCulture );
            }
        }

        internal static string OperationName_Update_Done
        {
            get
            {
                return ResourceManager.GetString( "OperationName_Update_Done", resourceCulture );
            }
        }

        internal static string OperationName_Update_Failed
        {
            get
            {
                return ResourceManager.GetString( "OperationName_Update_Failed", resourceCulture );
            }
        }

        internal static string OperationName_Update_WritingVersion
        {
            get
            {
                return ResourceManager.GetString( "OperationName_Update_WritingVersion", resourceCulture );
            }
        }
    }
}
