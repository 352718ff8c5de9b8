using static Calculator;
class Kreiskegel : Körper
{
    Result s { get; set; }
    Result Am { get; set; }
    public Kreiskegel CalculateKreiskegel()
    {
        int i = 0;
        while (!r.hasValue && !V.hasValue && !h.hasValue && !s.hasValue && !Am.hasValue && !Ao.hasValue)
        {
            i++;
            if (i > 2)
            {
                break;
            }
        }
        return this;
    }
}
