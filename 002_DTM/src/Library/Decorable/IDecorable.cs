namespace Library.Decorable
{
    public interface IDecorable
    {
        void Decorate();
    }
}
