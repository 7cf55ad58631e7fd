/*
 * Provides integer raster drawing of lines and circles that hands each pixel to a caller-supplied
 * callback instead of writing into an image. The callback returns true to continue or false to
 * stop, and each shape ends at the first false. Debug draws a fixed test pattern through the same
 * callback.
 */
using System;

public static class SgBresenham {
    static void Swap<T>(ref T lhs, ref T rhs)
    {
        T temp;
        temp = lhs;
        lhs = rhs;
        rhs = temp;
    }

    public delegate bool PlotFunction(int x, int y);

    // Return you will : Continue/Stop
    public static void Line(int xStart, int yStart, int xEnd, int yEnd, PlotFunction plot)
    {
        bool steep = Math.Abs(yEnd - yStart) > Math.Abs(xEnd - xStart);
        if (steep)
        {
            Swap(ref xStart, ref yStart);
            Swap(ref xEnd, ref yEnd);
        }
        if (xStart > xEnd)
        {
            Swap(ref xStart, ref xEnd);
            Swap(ref yStart, ref yEnd);
        }

        int deltaX = xEnd - xStart;
        int deltaY = Math.Abs(yEnd - yStart);
        // Starting the error at half of deltaX places each step in y midway between whole x
        // positions of the ideal line.
        int error = deltaX / 2;
        int ystep = yStart < yEnd ? 1 : -1;
        int y = yStart;
        for (int x = xStart; x <= xEnd; x++)
        {
            if (!(steep ? plot(y, x) : plot(x, y))) return;

            error = error - deltaY;
            if (error < 0)
            {
                y += ystep;
                error += deltaX;
            }
        }
    }

    // Return you will : Continue/Stop
    public static void Circle(int rayon, int xCentre, int yCentre, PlotFunction Plot)
    {
        int x = 0;
        int y = rayon;

        int p = 5 - 4 * rayon;

        while (x <= y)
        {
            if (!Plot(x + xCentre, y + yCentre)) break;
            if (!Plot(y + xCentre, x + yCentre)) break;
            if (!Plot(-x + xCentre, y + yCentre)) break;
            if (!Plot(-y + xCentre, x + yCentre)) break;
            if (!Plot(x + xCentre, -y + yCentre)) break;
            if (!Plot(y + xCentre, -x + yCentre)) break;
            if (!Plot(-x + xCentre, -y + yCentre)) break;
            if (!Plot(-y + xCentre, -x + yCentre)) break;
            if (p > 0) p -= 8 * (--y);
            p += 8 * (++x) + 4;
        }
    }

    public static void Debug(int maxX, int maxY, PlotFunction Plot)
    {
        Circle(maxX / 4, maxX / 2, maxY / 2, Plot);
        Line(0, maxY / 2, maxX - 1, maxY - 1, Plot);
        Line(0, maxY / 2, maxX - 1, 0, Plot);
        Line(maxX / 2, maxY - 1, maxX - 1, 0, Plot);
        Line(maxX / 2, maxY - 1, 0, 0, Plot);
        Line(maxX - 1, maxY / 2, 0, 0, Plot);
        Line(maxX - 1, maxY / 2, 0, maxY - 1, Plot);
        Line(maxX / 2, 0, 0, maxY - 1, Plot);
        Line(maxX / 2, 0, maxX - 1, maxY - 1, Plot);
        Line(maxX / 4, 0, maxX / 4, maxY - 1, Plot);
        Line(3 * maxX / 4, maxY - 1, 3 * maxX / 4, 0, Plot);
        Line(0, maxY / 4, maxX - 1, maxY / 4, Plot);
        Line(maxX - 1, 3 * maxY / 4, 0, 3 * maxY / 4, Plot);

        for (int i = 0; i < 10; i++)
        {
            Line(0, i, 10, i, Plot);
        }
    }
}
