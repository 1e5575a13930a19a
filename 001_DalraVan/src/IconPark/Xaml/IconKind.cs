// IconPark's icon kinds; no screen of the program names one yet.
namespace IconPark.Xaml
{
    public enum IconKind { None }
}
