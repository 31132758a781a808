/*
 * Connects a SIMPL+ module to an AvigilonRulePost object: digital inputs start rule requests, and
 * the returned status code is shown on outputs. LogosSplusInitialize creates the signals and
 * attaches the push and release handlers. LogosSimplSharpInitialize creates G_RULE, and
 * FunctionMain then registers the status callback and passes it the URL and TOKEN parameters.
 * ACTIVATE and DEACTIVATE record the requested state in G_LASTACTION before triggering the rule,
 * and DEBUG turns debug mode on when pressed and off when released. Status codes come back through
 * ONREQUESTSTATUSUPDATE, which publishes each code and, on 200, pulses the output that matches
 * G_LASTACTION.
 */
using System;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;
using Crestron.SimplSharp;

using Zenvatix.SimplSharp.AvigilonRulePost;

namespace UserModule_AVIGILON_RULE_V1_00
{
    public class UserModuleClass_AVIGILON_RULE_V1_00 : SplusObject
    {
        static CCriticalSection g_criticalSection = new CCriticalSection();
        
        
        
        
        /// <summary>
        /// These indices key each signal in the base class lists when LogosSplusInitialize
        /// registers it. Digital inputs, digital outputs and analog outputs each count from 0
        /// within their own list.
        /// </summary>
        const uint ACTIVATE__DigitalInput__ = 0;
        const uint DEACTIVATE__DigitalInput__ = 1;
        const uint DEBUG__DigitalInput__ = 2;
        const uint ACTIVATEDPULSE__DigitalOutput__ = 0;
        const uint DEACTIVATEDPULSE__DigitalOutput__ = 1;
        const uint HTTPSRETURNCODE__POUND____AnalogSerialOutput__ = 0;
        const uint URL__Parameter__ = 10;
        const uint TOKEN__Parameter__ = 11;
        DigitalInput ACTIVATE;
        DigitalInput DEACTIVATE;
        DigitalInput DEBUG;
        DigitalOutput ACTIVATEDPULSE;
        DigitalOutput DEACTIVATEDPULSE;
        AnalogOutput HTTPSRETURNCODE__POUND__;
        StringParameter URL;
        StringParameter TOKEN;
        AvigilonRulePost G_RULE;
        /// <summary>
        /// Holds the last requested state: 1 after ACTIVATE, 0 after DEACTIVATE. It starts at 0, so
        /// a 200 that arrives before any press pulses DEACTIVATEDPULSE. The callback reads it when
        /// a reply arrives, so the pulse follows the latest press at that moment.
        /// </summary>
        ushort G_LASTACTION = 0;
        SplusNVRAM _SplusNVRAM;
        
        [SplusStructAttribute(-1, true, false)]
        public class SplusNVRAM : SplusStructureBase
        {
        
            public SplusNVRAM(SplusObject __caller__) : base(__caller__) {}
            
            
        }
        
        /// <summary>
        /// Records state 1 before calling TriggerRule, so the state is already set when the request
        /// starts. Exceptions go to ObjectCatchHandler, and ObjectFinallyHandler runs with the
        /// event args in every case.
        /// </summary>
        object ACTIVATE_OnPush_0(Object __EventInfo__)
        
            { 
            SignalEventArgs __eArgs__ = (SignalEventArgs)__EventInfo__;
            
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__eArgs__);
                
        __context__.SourceCodeLine = 96;
        G_LASTACTION = (ushort) ( 1 ) ; 
        __context__.SourceCodeLine = 97;
        G_RULE . TriggerRule ( (ushort) ( 1 ) ) ; 
        
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__eArgs__); }
            return this;
            
        }
        
    /// <summary>
    /// Mirrors ACTIVATE_OnPush_0 with state 0, so a later 200 selects DEACTIVATEDPULSE.
    /// </summary>
    object DEACTIVATE_OnPush_1(Object __EventInfo__)
    
        { 
        SignalEventArgs __eArgs__ = (SignalEventArgs)__EventInfo__;
        
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__eArgs__);
            
        __context__.SourceCodeLine = 102;
        G_LASTACTION = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 103;
        G_RULE . TriggerRule ( (ushort) ( 0 ) ) ; 
        
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__eArgs__); }
        return this;
        
    }
    
/// <summary>
/// Together with DEBUG_OnRelease_3, this keeps G_RULE debugging on exactly while the DEBUG input is
/// high.
/// </summary>
object DEBUG_OnPush_2(Object __EventInfo__)

    { 
    SignalEventArgs __eArgs__ = (SignalEventArgs)__EventInfo__;
    
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__eArgs__);
        
    __context__.SourceCodeLine = 108;
    G_RULE . Debug ( (ushort) ( 1 ) ) ; 
    
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__eArgs__); }
    return this;
    
}

object DEBUG_OnRelease_3(Object __EventInfo__)

    { 
    SignalEventArgs __eArgs__ = (SignalEventArgs)__EventInfo__;
    
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__eArgs__);
        
    __context__.SourceCodeLine = 113;
    G_RULE . Debug ( (ushort) ( 0 ) ) ; 
    
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__eArgs__); }
    return this;
    
}

/// <summary>
/// Reached through the delegate registered in FunctionMain. It uses
/// SplusSimplSharpDelegateThreadStartCode because the call comes from the library, not from a
/// signal event.
/// </summary>
public void ONREQUESTSTATUSUPDATE( ushort CODE )
    { 
    // There is no catch here, unlike in the signal handlers, so an exception leaves this method
    // after ObjectFinallyHandler runs.
    try
    {
        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
        
    __context__.SourceCodeLine = 118;
    // Every code is written, whether or not it is a success. For example, 404 shows 404 on the
    // analog output and pulses nothing.
    HTTPSRETURNCODE__POUND__  .Value = (ushort) ( CODE ) ; 
    __context__.SourceCodeLine = 119;
    if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( CODE == 200 ))  ) ) 
        { 
        __context__.SourceCodeLine = 121;
        // Example: ACTIVATE sets G_LASTACTION to 1, and a reply of 200 then pulses ACTIVATEDPULSE.
        // After DEACTIVATE, or before any press, the same reply pulses DEACTIVATEDPULSE.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( G_LASTACTION == 1 ))  ) ) 
            { 
            __context__.SourceCodeLine = 123;
            Functions.Pulse ( 1, ACTIVATEDPULSE ) ; 
            } 
        
        else 
            { 
            __context__.SourceCodeLine = 127;
            Functions.Pulse ( 1, DEACTIVATEDPULSE ) ; 
            } 
        
        } 
    
    
    
    
    }
    finally { ObjectFinallyHandler(); }
    
    }
    
/// <summary>
/// Depends on G_RULE already existing from LogosSimplSharpInitialize. Until this runs, G_RULE has
/// no URL, no token and no callback for status codes.
/// </summary>
public override object FunctionMain (  object __obj__ ) 
    { 
    try
    {
        SplusExecutionContext __context__ = SplusFunctionMainStartCode();
        
        __context__.SourceCodeLine = 140;
        G_RULE.RequestStatusUpdate = new AvigilonRulePost.UShortDelegate( ONREQUESTSTATUSUPDATE ) ; 
        __context__.SourceCodeLine = 141;
        // Casting the parameter to CrestronString and calling ToSimplSharpString converts it to a
        // .NET string.
        G_RULE.SetUrl( ((CrestronString)URL).ToSimplSharpString() ) ; 
        __context__.SourceCodeLine = 142;
        G_RULE.SetToken( ((CrestronString)TOKEN).ToSimplSharpString() ) ; 
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(); }
    return __obj__;
    
    }
    
public override void LogosSplusInitialize()
{
    // The NVRAM structure declares no fields, but it is still created, populated and assigned to
    // NVRAM.
    _SplusNVRAM = new SplusNVRAM(this);
    
    SocketInfo __socketinfo__ = new SocketInfo( 1, this );
    InitialParametersClass.ResolveHostName = (__socketinfo__).ResolveHostName;
    
    ACTIVATEDPULSE = new Crestron.Logos.SplusObjects.DigitalOutput( ACTIVATEDPULSE__DigitalOutput__, this );
    m_DigitalOutputList.Add( ACTIVATEDPULSE__DigitalOutput__, ACTIVATEDPULSE );
    
    DEACTIVATEDPULSE = new Crestron.Logos.SplusObjects.DigitalOutput( DEACTIVATEDPULSE__DigitalOutput__, this );
    m_DigitalOutputList.Add( DEACTIVATEDPULSE__DigitalOutput__, DEACTIVATEDPULSE );
    
    HTTPSRETURNCODE__POUND__ = new Crestron.Logos.SplusObjects.AnalogOutput( HTTPSRETURNCODE__POUND____AnalogSerialOutput__, this );
    m_AnalogOutputList.Add( HTTPSRETURNCODE__POUND____AnalogSerialOutput__, HTTPSRETURNCODE__POUND__ );
    
    ACTIVATE = new Crestron.Logos.SplusObjects.DigitalInput( ACTIVATE__DigitalInput__, this );
    m_DigitalInputList.Add( ACTIVATE__DigitalInput__, ACTIVATE );
    
    DEACTIVATE = new Crestron.Logos.SplusObjects.DigitalInput( DEACTIVATE__DigitalInput__, this );
    m_DigitalInputList.Add( DEACTIVATE__DigitalInput__, DEACTIVATE );
    
    DEBUG = new Crestron.Logos.SplusObjects.DigitalInput( DEBUG__DigitalInput__, this );
    m_DigitalInputList.Add( DEBUG__DigitalInput__, DEBUG );
    
    URL = new Crestron.Logos.SplusObjects.StringParameter( URL__Parameter__, this );
    m_ParameterList.Add( URL__Parameter__, URL );
    
    TOKEN = new Crestron.Logos.SplusObjects.StringParameter( TOKEN__Parameter__, this );
    m_ParameterList.Add( TOKEN__Parameter__, TOKEN );
    
    
    // Only DEBUG also gets a release handler. ACTIVATE and DEACTIVATE react only to the rising
    // edge.
    ACTIVATE.OnDigitalPush.Add( new InputChangeHandlerWrapper( ACTIVATE_OnPush_0, false ) );
    DEACTIVATE.OnDigitalPush.Add( new InputChangeHandlerWrapper( DEACTIVATE_OnPush_1, false ) );
    DEBUG.OnDigitalPush.Add( new InputChangeHandlerWrapper( DEBUG_OnPush_2, false ) );
    DEBUG.OnDigitalRelease.Add( new InputChangeHandlerWrapper( DEBUG_OnRelease_3, false ) );
    
    _SplusNVRAM.PopulateCustomAttributeList( true );
    
    NVRAM = _SplusNVRAM;
    
}

public override void LogosSimplSharpInitialize()
{
    // G_RULE is created here, separately from the signal setup, and is dereferenced unchecked by
    // every handler and by FunctionMain.
    G_RULE = new AvigilonRulePost();
    
}

public UserModuleClass_AVIGILON_RULE_V1_00 ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}




/// <summary>
/// Returns 1 for null and 0 otherwise, an integer truth value in place of a bool.
/// </summary>
public int  IsNull( object obj )
{
return ( obj == null ) ? 1 : 0 ;
}

/// <summary>
/// Converts the bool results of CEvent to 1 or 0. Wait passes its timeout in milliseconds straight
/// through.
/// </summary>
public class __CEvent__ : CEvent
{
    public __CEvent__() : base() {}
    public void Close() { base.Close(); }
    public int Reset() { return base.Reset() ? 1 : 0; }
    public int Set() { return base.Set() ? 1 : 0; }
    public int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
    
    
    
}
/// <summary>
/// Wraps CMutex in the same way: WaitForMutex reports success as 1 and failure as 0.
/// </summary>
public class __CMutex__ : CMutex
{
    public __CMutex__() : base() {}
    public void Close() { base.Close(); }
    public void ReleaseMutex() { base.ReleaseMutex(); }
    public int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
}; 
}

}
