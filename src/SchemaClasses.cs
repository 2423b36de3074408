/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class Migration {
    
    private MigrationAppProfile[] appProfileField;

    private string fileVersionField;

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("AppProfile")]
    public MigrationAppProfile[] AppProfile {
        get {
            return this.appProfileField;
        }
        set {
            this.appProfileField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string FileVersion {
        get {
            return this.fileVersionField;
        }
        set {
            this.fileVersionField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class MigrationAppProfile {
    
    private string versionNameField;

    private string[] releaseField;

    private MigrationAppProfileEnvVar[] envVarField;

    private MigrationAppProfileRegNode[] regNodeField;

    private MigrationAppProfileTransRule[] transRuleField;

    /// <remarks/>
    public string VersionName {
        get {
            return this.versionNameField;
        }
        set {
            this.versionNameField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Release")]
    public string[] Release {
        get {
            return this.releaseField;
        }
        set {
            this.releaseField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("EnvVar")]
    public MigrationAppProfileEnvVar[] EnvVar {
        get {
            return this.envVarField;
        }
        set {
            this.envVarField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("RegNode")]
    public MigrationAppProfileRegNode[] RegNode {
        get {
            return this.regNodeField;
        }
        set {
            this.regNodeField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("TransRule")]
    public MigrationAppProfileTransRule[] TransRule {
        get {
            return this.transRuleField;
        }
        set {
            this.transRuleField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class MigrationAppProfileEnvVar {
    
    private string nameField;

    private string valueField;

    /// <remarks/>
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }

    /// <remarks/>
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class MigrationAppProfileRegNode {
    
    private MigrationAppProfileRegNodeRegTree regTreeField;

    private string nodeNameField;

    /// <remarks/>
    public MigrationAppProfileRegNodeRegTree RegTree {
        get {
            return this.regTreeField;
        }
        set {
            this.regTreeField = value;
        }
    }

    /// <remarks/>
    public string NodeName {
        get {
            return this.nodeNameField;
        }
        set {
            this.nodeNameField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class MigrationAppProfileTransRule {
    
    private string srcRegKeyField;

    private string logStringField;

    private string srcReleaseField;

    private MigrationAppProfileTransRuleAction actionField;

    private string extensionField;

    private string defaultLocationField;

    public MigrationAppProfileTransRule() {
        this.srcReleaseField = "ALL";
    }

    /// <remarks/>
    public string SrcRegKey {
        get {
            return this.srcRegKeyField;
        }
        set {
            this.srcRegKeyField = value;
        }
    }

    /// <remarks/>
    public string LogString {
        get {
            return this.logStringField;
        }
        set {
            this.logStringField = value;
        }
    }

    /// <remarks/>
    public string SrcRelease {
        get {
            return this.srcReleaseField;
        }
        set {
            this.srcReleaseField = value;
        }
    }

    /// <remarks/>
    public MigrationAppProfileTransRuleAction Action {
        get {
            return this.actionField;
        }
        set {
            this.actionField = value;
        }
    }

    /// <remarks/>
    public string Extension {
        get {
            return this.extensionField;
        }
        set {
            this.extensionField = value;
        }
    }

    /// <remarks/>
    public string DefaultLocation {
        get {
            return this.defaultLocationField;
        }
        set {
            this.defaultLocationField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public enum MigrationAppProfileRegNodeRegTree {
    
    /// <remarks/>
    HKEY_CURRENT_USER,
    
    /// <remarks/>
    HKEY_LOCAL_MACHINE,
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public enum MigrationAppProfileTransRuleAction {
    
    /// <remarks/>
    Migrate,
    
    /// <remarks/>
    Copy,
    
    /// <remarks/>
    Ignore,
    
    /// <remarks/>
    ZipMigrate,
}
