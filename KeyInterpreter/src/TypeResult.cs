/*
 * Key-check outcomes, plus the interface that splits text into chunks.
 */
namespace KeyInterpreter {

    public enum TypeResult{ Miss, Continue, EndChunk, FinishAll }

    public interface TypeStyle {
        System.Collections.Generic.List<Chunk> Dissolve (string source);
    }
}
