/* Stand-in for iso286.dll, which can't be had here: the build compiles this file into a
   shared object named iso286.dll. It computes the ISO 286-1 limit deviations from the
   standard's formulas, with no printed tables: size and deviations in mm, 0 < size <= 500.
   Returns 0, 1 for a size outside that range, 2 for a class it does not take.
   Left out: j/J (the standard gives them in tables alone: 2), sizes above 500 mm, and the
   split size ranges: D is the mean of the main range alone, so some values of a, b, c and
   r ... zc differ from the printed tables; the rounding is plain steps (1, 5, 10, 20 µm), so
   some standard tolerances differ from the printed ones by a step. */
#include <ctype.h>
#include <math.h>
#include <stdlib.h>
#include <string.h>

static int (*callback)(void);

int SetCallbackFunktion(int (*callback_func)(void))
{
    callback = callback_func;
    return 0;
}

/* Rundung nach ISO 286-1, Werte in µm */
static double runde(double x)
{
    double a = fabs(x);
    double schritt = a < 60 ? 1 : a <= 100 ? 5 : a <= 500 ? 10 : 20;
    return copysign(round(a / schritt) * schritt, x);
}

/* Grundtoleranz IT n in µm; IT0 nur für Delta bei Grad 1 */
static double it(int n, double D)
{
    static const double faktor[] = {7, 10, 16, 25, 40, 64, 100};
    double i = 0.45 * cbrt(D) + 0.001 * D;
    double it1 = 0.8 + 0.020 * D;
    if (n == 0)
        return runde(0.5 + 0.012 * D);
    if (n < 5)
        return runde(it1 * pow(7 * i / it1, (n - 1) / 4.0));
    if (n > 11)
        return 10 * it(n - 5, D);
    return runde(faktor[n - 5] * i);
}

/* Grundabmass der Welle in µm: es für a ... h, ei für k ... zc; NAN für unbekannte */
static double abmass(const char *l, int n, double D)
{
    static const char *spaet[] = {"t", "u", "v", "x", "y", "z", "za", "zb", "zc"};
    static const int grad[] = {7, 7, 7, 7, 7, 7, 8, 9, 10};
    static const double faktor[] = {0.63, 1, 1.25, 1.6, 2, 2.5, 3.15, 4, 5};
    double x;
    int k;
    if (!strcmp(l, "a"))
        x = D <= 120 ? -(265 + 1.3 * D) : -3.5 * D;
    else if (!strcmp(l, "b"))
        x = D <= 160 ? -(140 + 0.85 * D) : -1.8 * D;
    else if (!strcmp(l, "c"))
        x = D <= 40 ? -52 * pow(D, 0.2) : -(95 + 0.8 * D);
    else if (!strcmp(l, "cd"))
        x = -sqrt(abmass("c", n, D) * abmass("d", n, D));
    else if (!strcmp(l, "d"))
        x = -16 * pow(D, 0.44);
    else if (!strcmp(l, "e"))
        x = -11 * pow(D, 0.41);
    else if (!strcmp(l, "ef"))
        x = -sqrt(abmass("e", n, D) * abmass("f", n, D));
    else if (!strcmp(l, "f"))
        x = -5.5 * pow(D, 0.41);
    else if (!strcmp(l, "fg"))
        x = -sqrt(abmass("f", n, D) * abmass("g", n, D));
    else if (!strcmp(l, "g"))
        x = -2.5 * pow(D, 0.34);
    else if (!strcmp(l, "h"))
        x = 0;
    else if (!strcmp(l, "k"))
        x = n >= 4 && n <= 7 ? 0.6 * cbrt(D) : 0;
    else if (!strcmp(l, "m"))
        x = it(7, D) - it(6, D);
    else if (!strcmp(l, "n"))
        x = 5 * pow(D, 0.34);
    /* die Spanne + 0 ... 5 µm der Norm hier als D / 100 */
    else if (!strcmp(l, "p"))
        x = it(7, D) + D / 100;
    else if (!strcmp(l, "r"))
        x = sqrt(abmass("p", n, D) * abmass("s", n, D));
    /* die Spanne + 1 ... 4 µm der Norm hier als D / 10 */
    else if (!strcmp(l, "s"))
        x = D <= 50 ? it(8, D) + D / 10 : it(7, D) + 0.4 * D;
    else
    {
        for (k = 0; k < 9 && strcmp(l, spaet[k]); k++);
        if (k == 9)
            return NAN;
        x = it(grad[k], D) + faktor[k] * D;
    }
    return runde(x);
}

static int rechne(double nennmass, const char *toleranzlage, int bohrung,
    double *es, double *ei)
{
    static const double grenzen[] = {3, 6, 10, 18, 30, 50, 80, 120, 180, 250, 315, 400, 500};
    char l[3];
    char *ende;
    long n;
    int k;
    double D, t, x, o;

    if (!(nennmass > 0 && nennmass <= 500))
        return 1;
    for (k = 0; nennmass > grenzen[k]; k++);
    D = sqrt((k ? grenzen[k - 1] : 1) * grenzen[k]);

    /* Buchstaben (gross für die Bohrung, klein für die Welle), dann der Grad */
    for (k = 0; k < 2 && isalpha((unsigned char)toleranzlage[k])
        && !isupper((unsigned char)toleranzlage[k]) == !bohrung; k++)
        l[k] = tolower((unsigned char)toleranzlage[k]);
    l[k] = 0;
    if (!isdigit((unsigned char)toleranzlage[k]))
        return 2;
    n = strtol(toleranzlage + k, &ende, 10);
    if (*ende || n < 1 || n > 18)
        return 2;

    t = it(n, D);
    /* K der Bohrung: 0.6 * cbrt(D) wie k bei Grad 4 ... 7 */
    x = abmass(l, bohrung ? 5 : n, D);
    if (!strcmp(l, "js"))
        o = t / 2;
    else if (isnan(x))
        return 2;
    else if (!bohrung)
        o = l[0] <= 'h' ? x : x + t;
    /* Bohrung A ... H: EI = -es, ES = EI + IT */
    else if (l[0] <= 'h')
        o = t - x;
    /* K, M, N bis Grad 8 und P ... ZC bis Grad 7: ES = -ei + Delta */
    else if (n <= (strcmp(l, "p") < 0 ? 8 : 7))
        o = -x + t - it(n - 1, D);
    else
        o = l[0] == 'k' || l[0] == 'n' ? 0 : -x;
    *es = o / 1000;
    *ei = (o - t) / 1000;
    return 0;
}

int ISO286_B(double nennmass, const char *toleranzlage, double *es, double *ei)
{
    return rechne(nennmass, toleranzlage, 1, es, ei);
}

int ISO286_W(double nennmass, const char *toleranzlage, double *es, double *ei)
{
    return rechne(nennmass, toleranzlage, 0, es, ei);
}
