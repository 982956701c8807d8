/*
 * Declares managed views of the UI Automation provider COM interfaces, and the struct and enums
 * they use, so accessible objects can implement them and pass them to the UIA core. ComImport with
 * InterfaceType makes the runtime route calls through COM. TypeIdentifier makes each type
 * equivalent to any other type declared with the same identifier, so copies in other assemblies
 * interoperate. The aliases below only shorten the interop attribute names. Enum values travel as
 * plain ints, so they must equal UIA's own numeric constants.
 */
namespace UIA
{
    using DxDispIdAttribute = System.Runtime.InteropServices.DispIdAttribute;
    using DxGuidAttribute = System.Runtime.InteropServices.GuidAttribute;
    using DxInAttribute = System.Runtime.InteropServices.InAttribute;
    using DxInterfaceTypeAttribute = System.Runtime.InteropServices.InterfaceTypeAttribute;
    using DxMarshalAsAttribute = System.Runtime.InteropServices.MarshalAsAttribute;
    using DxMethodImplAttribute = System.Runtime.CompilerServices.MethodImplAttribute;
    using DxMethodImplOptions = System.Runtime.CompilerServices.MethodImplOptions;

    // ----------------------------------------------------------------------
    // Following code is converted from UIAutomationCore.idl
    // ----------------------------------------------------------------------
    [DxGuid("D6DD68D1-86FD-4332-8666-9ABEDEA2D24C")]
    [DxInterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IRawElementProviderSimple
    {
        /// <summary>
        /// Member order in a ComImport interface fixes the vtable slot order, so members here must
        /// not be reordered, inserted or removed. The returned flags tell UIA what kind of provider
        /// this is.
        /// </summary>
        ProviderOptions ProviderOptions
        {
            [DxMethodImpl(DxMethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Returns the object implementing the requested pattern, or null when it is not supported.
        /// The pattern id is one of the UIA_PatternIds values.
        /// </summary>
        [DxMethodImpl(DxMethodImplOptions.InternalCall)]
        [return: DxMarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        object GetPatternProvider(
                                    [DxInAttribute] int patternId);

        /// <summary>
        /// The result is marshaled as a VARIANT, so it must be a type that COM can convert.
        /// </summary>
        [DxMethodImpl(DxMethodImplOptions.InternalCall)]
        [return: DxMarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object GetPropertyValue(
                                    [DxInAttribute] int propertyId);

        /// <summary>
        /// Returns the provider of the hosting window, which lets UIA merge in the window's default
        /// properties.
        /// </summary>
        IRawElementProviderSimple HostRawElementProvider
        {
            [DxMethodImpl(DxMethodImplOptions.InternalCall)]
            [return: DxMarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }

    [DxGuid("54FCB24B-E18E-47A2-B4D3-ECCBE77599A2")]
    [DxInterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IInvokeProvider
    {
        [DxMethodImpl(DxMethodImplOptions.InternalCall)]
        void Invoke();
    }

    [DxGuid("FB8B03AF-3BDF-48D4-BD36-1A65793BE168")]
    [DxInterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface ISelectionProvider
    {
        /// <summary>
        /// Returns a SAFEARRAY of IUnknown pointers; an empty array means nothing is selected.
        /// </summary>
        [DxMethodImpl(DxMethodImplOptions.InternalCall)]
        [return: DxMarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UNKNOWN)]
        IRawElementProviderSimple[] GetSelection();

        /// <summary>
        /// On this dual interface the DispId values are part of the COM contract and must stay as
        /// declared. The int carries a COM BOOL, where nonzero means true.
        /// </summary>
        [DxDispId(1610678273)]
        int CanSelectMultiple
        {
            [DxMethodImpl(DxMethodImplOptions.InternalCall)]
            get;
        }

        [DxDispId(1610678274)]
        int IsSelectionRequired
        {
            [DxMethodImpl(DxMethodImplOptions.InternalCall)]
            get;
        }
    }

    [DxGuid("2ACAD808-B2D4-452D-A407-91FF1AD167B2")]
    [DxInterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface ISelectionItemProvider
    {
        [DxMethodImpl(DxMethodImplOptions.InternalCall)]
        void Select();

        [DxMethodImpl(DxMethodImplOptions.InternalCall)]
        void AddToSelection();

        [DxMethodImpl(DxMethodImplOptions.InternalCall)]
        void RemoveFromSelection();

        /// <summary>
        /// This is also a COM BOOL: nonzero when the item is selected.
        /// </summary>
        [DxDispId(1610678275)]
        int IsSelected
        {
            [DxMethodImpl(DxMethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Points back to the provider that implements the selection pattern for this item.
        /// </summary>
        [DxDispId(1610678276)]
        IRawElementProviderSimple SelectionContainer
        {
            [DxMethodImpl(DxMethodImplOptions.InternalCall)]
            [return: DxMarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }

    [DxGuid("E747770B-39CE-4382-AB30-D8FB3F336F24")]
    [DxInterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IItemContainerProvider
    {
        /// <summary>
        /// A null pStartAfter starts the search at the first item. The Value is marshaled as a
        /// VARIANT, matched against the property named by propertyId.
        /// </summary>
        [DxMethodImplAttribute(DxMethodImplOptions.InternalCall)]
        [return: DxMarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IRawElementProviderSimple FindItemByProperty(
                                                        [DxInAttribute] [DxMarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IRawElementProviderSimple pStartAfter,
                                                        [DxInAttribute] int propertyId,
                                                        [DxInAttribute] [DxMarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Value);
    }

    [DxGuid("56D00BD0-C4F4-433C-A836-1A52A57E0892")]
    [DxInterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IToggleProvider
    {
        [DxMethodImpl(DxMethodImplOptions.InternalCall)]
        void Toggle();

        /// <summary>
        /// Reports one of the three ToggleState values; Toggle cycles through them.
        /// </summary>
        [DxDispId(1610678273)]
        ToggleState ToggleState
        {
            [DxMethodImpl(DxMethodImplOptions.InternalCall)]
            get;
        }
    }

    [DxGuid("C7935180-6FB3-4201-B174-7DF73ADBF64A")]
    [DxInterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IValueProvider
    {
        /// <summary>
        /// The string arrives as a null-terminated wide string, while Value is returned as a BSTR.
        /// </summary>
        [DxMethodImpl(DxMethodImplOptions.InternalCall)]
        void SetValue(
                        [DxInAttribute] [DxMarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string val);

        [DxDispId(1610678273)]
        string Value
        {
            [DxMethodImpl(DxMethodImplOptions.InternalCall)]
            [return: DxMarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Nonzero means SetValue is not allowed.
        /// </summary>
        [DxDispId(1610678274)]
        int IsReadOnly
        {
            [DxMethodImpl(DxMethodImplOptions.InternalCall)]
            get;
        }
    }

    /// <summary>
    /// The layout is sequential with 8-byte packing, so the four doubles keep this field order in
    /// memory. Do not reorder the fields, because UIA reads them as left, top, width and height.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
    [System.Runtime.InteropServices.TypeIdentifier("930299ce-9965-4dec-b0f4-a54848d4b667", "UIA.UiaRect")]
    public struct UiaRect
    {
        public double left;
        public double top;
        public double width;
        public double height;
    }

    /// <summary>
    /// The values are single bits, so options combine with bitwise OR. For example, 2 | 32 gives
    /// 34, a server-side provider using COM threading.
    /// </summary>
    [System.Flags]
    [System.Runtime.InteropServices.TypeIdentifier("930299ce-9965-4dec-b0f4-a54848d4b667", "UIA.ProviderOptions")]
    public enum ProviderOptions
    {
        ProviderOptions_ClientSideProvider = 1,
        ProviderOptions_ServerSideProvider = 2,
        ProviderOptions_NonClientAreaProvider = 4,
        ProviderOptions_OverrideProvider = 8,
        ProviderOptions_ProviderOwnsSetFocus = 16,
        ProviderOptions_UseComThreading = 32,
        ProviderOptions_RefuseNonClientSupport = 64,
        ProviderOptions_HasNativeIAccessible = 128,
        ProviderOptions_UseClientCoordinates = 256,
    }

    /// <summary>
    /// These are the UIA pattern ids that GetPatternProvider and GetPattern compare against.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("930299ce-9965-4dec-b0f4-a54848d4b667", "UIA.UIA_PatternIds")]
    public enum UIA_PatternIds
    {
        UIA_InvokePatternId = 10000,
        UIA_SelectionPatternId = 10001,
        UIA_ValuePatternId = 10002,
        UIA_SelectionItemPatternId = 10010,
        UIA_TogglePatternId = 10015,
        UIA_ItemContainerPatternId = 10019,
    }

    /// <summary>
    /// These ids are passed to RaiseAutomationEvent as ints.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("930299ce-9965-4dec-b0f4-a54848d4b667", "UIA.UIA_EventIds")]
    public enum UIA_EventIds
    {
        UIA_Invoke_InvokedEventId = 20009,
        UIA_SelectionItem_ElementSelectedEventId = 20012,
    }

    /// <summary>
    /// Off and On are the two-state values; Indeterminate is used only by three-state controls.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("930299ce-9965-4dec-b0f4-a54848d4b667", "UIA.ToggleState")]
    public enum ToggleState
    {
        ToggleState_Off = 0,
        ToggleState_On = 1,
        ToggleState_Indeterminate = 2,
    }
}
