/*
 * Language choice with fixed integer values: Chinese is 0 and English is 1.
 */
namespace FirstCorrect_GUI
{
    internal enum lang
    {   
        Chinese = 0,
        English = 1
    };
}
