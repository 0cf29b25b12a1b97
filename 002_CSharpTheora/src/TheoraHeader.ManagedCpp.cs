namespace CSharp_Theora
{
    public unsafe partial class TheoraHeader
    {




    }
}
