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
    [DxGuid("E747770B-39CE-4382-AB30-D8FB3F336F24")]
    [DxInterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IItemContainerProvider
    {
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

        [DxDispId(1610678274)]
        int IsReadOnly
        {
            [DxMethodImpl(DxMethodImplOptions.InternalCall)]
            get;
        }
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
    [System.Runtime.InteropServices.TypeIdentifier("930299ce-9965-4dec-b0f4-a54848d4b667", "UIA.UiaRect")]
    public struct UiaRect
    {
        public double left;
        public double top;
        public double width;
        public double height;
    }

    [System.Runtime.InteropServices.TypeIdentifier("930299ce-9965-4dec-b0f4-a54848d4b667", "UIA.ToggleState")]
    public enum ToggleState
    {
        ToggleState_Off = 0,
        ToggleState_On = 1,
        ToggleState_Indeterminate = 2,
    }
}
