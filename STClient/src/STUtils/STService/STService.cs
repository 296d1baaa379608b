using System;
using System.Xml.Serialization;

namespace STUtils.STService
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum LogItemType {
        
        /// <remarks/>
        Peek,
        
        /// <remarks/>
        StartFollow,
        
        /// <remarks/>
        StopFollow,
        
        /// <remarks/>
        SendSummaryToUser,
        
        /// <remarks/>
        LoggedIn,
        
        /// <remarks/>
        LoggedOut,
        
        /// <remarks/>
        SessionChanged,
        
        /// <remarks/>
        QueryItemClicked,
        
        /// <remarks/>
        SummaryItemClicked,
        
        /// <remarks/>
        RecommendItemClicked,
    }
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void ST_AddUserCompletedEventHandler(object sender, ST_AddUserCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void ST_AddSessionCompletedEventHandler(object sender, ST_AddSessionCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void ST_AddUserToSessionCompletedEventHandler(object sender, ST_AddUserToSessionCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void ST_AddSearchQueryCompletedEventHandler(object sender, ST_AddSearchQueryCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void ST_AddSSearchQueryCompletedEventHandler(object sender, ST_AddSSearchQueryCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void ST_AddSplitSearchQueryCompletedEventHandler(object sender, ST_AddSplitSearchQueryCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void ST_AddMESearchQueryCompletedEventHandler(object sender, ST_AddMESearchQueryCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void ST_AddClickedUrlCompletedEventHandler(object sender, ST_AddClickedUrlCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void ST_AddHistoryItemCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void ST_AddRecommendedUrlCompletedEventHandler(object sender, ST_AddRecommendedUrlCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void ST_AddInstantMessageCompletedEventHandler(object sender, ST_AddInstantMessageCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void ST_AddLogItemCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
}
