/// <summary>
/// Kinds of cell content, with text as 0 and number as 2.
/// </summary>
enum TipoCella { 
    testo=0,
    numero=2
}
