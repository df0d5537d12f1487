// Substituto da biblioteca do gateway de NFS-e (nfsecomum): o log do integrador vai para a
// saída de erro.
namespace nfsecomum
{
    public static class Log
    {
        public static void WriteLine(string linha)
        {
            System.Console.Error.WriteLine(linha);
        }
    }
}
