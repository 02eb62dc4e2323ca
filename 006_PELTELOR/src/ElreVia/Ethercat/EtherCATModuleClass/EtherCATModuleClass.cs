namespace PELTELOR.ElreVia.Ethercat.EtherCATModuleClass {
    
    
    /// <summary>
    /// represents items of choice
    ///  </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum ItemsChoiceType1 {
        
        DefaultData,
        
        DefaultString,
        
        DefaultValue,
        
        MaxData,
        
        MaxValue,
        
        MinData,
        
        MinValue,
        
        SubItem,
    }
    
    
    /// <summary>
    /// represents items of choice
    ///  </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum ItemsChoiceType {
        
        DefaultData,
        
        DefaultString,
        
        DefaultValue,
        
        MaxValue,
        
        MinValue,
    }
    
    
    /// <summary>
    /// represents items of choice
    ///  </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum ItemChoiceType1 {
        
        Image16x14,
        
        ImageData16x14,
        
        ImageFile16x14,
    }
    
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum ModuleTypeMailboxCoEInitCmdTransition {
        
        PS,
        
        SO,
        
        SP,
        
        OP,
        
        OS,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum ObjectTypeFlagsPdoMapping {
        
        T,
        
        R,
        
        TR,
        
        RT,
        
        t,
        
        r,
        
        tr,
        
        rt,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum SubItemTypeFlagsSafetyMapping {
        
        si,
        
        SI,
        
        so,
        
        SO,
        
        sio,
        
        SIO,
        
        sp,
        
        SP,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum ObjectTypeFlagsSafetyMapping {
        
        si,
        
        SI,
        
        so,
        
        SO,
        
        sio,
        
        SIO,
        
        sp,
        
        SP,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum SubItemTypeFlagsPdoMapping {
        
        T,
        
        R,
        
        TR,
        
        RT,
        
        t,
        
        r,
        
        tr,
        
        rt,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum SubItemTypeFlagsCategory {
        
        m,
        
        o,
        
        c,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum ObjectTypeFlagsCategory {
        
        m,
        
        o,
        
        c,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum ObjectTypeFlagsTransition {
        
        IP,
        
        PS,
        
        SO,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public enum ObjectTypeFlagsSdoAccess {
        
        CompleteAccess,
        
        SubIndexAccess,
    }
}
