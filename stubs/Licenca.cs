// Stand-in da licença do LansaVex: sem licença aqui, sempre recusa. Não há chave nem ajuste que a forneça.
using System;

namespace LansaVex.Host {

public static class Licenca
{
    // Chave de conteúdo dos scripts protegidos (.py.bfx); só vem com uma licença.
    public static byte[] ChaveConteudo()
    {
        throw new UnauthorizedAccessException("Nenhuma licença do LansaVex presente: scripts protegidos não podem ser lidos.");
    }
}

}
