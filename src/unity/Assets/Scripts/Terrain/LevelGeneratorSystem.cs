using System;

// The level's layout: a maze over a grid of sectors, each passage between neighbours open or closed.
public class LevelGeneratorSystem
{
    public int width, height;
    bool[,,] open;

    public void generate(int width, int height)
    {
        this.width = width;
        this.height = height;
        open = new bool[width, height, 4];
        var random = new Random(1234);
        var visited = new bool[width, height];
        carve(0, 0, visited, random);
    }

    void carve(int x, int y, bool[,] visited, Random random)
    {
        visited[x, y] = true;
        var directions = new[] { Direction.North, Direction.East, Direction.South, Direction.West };
        SUtil.shuffle(directions, random);
        foreach (Direction d in directions)
        {
            (int nx, int ny) = step(x, y, d);
            if (nx >= 0 && ny >= 0 && nx < width && ny < height && !visited[nx, ny])
            {
                open[x, y, (int)d] = true;
                open[nx, ny, ((int)d + 2) % 4] = true;
                carve(nx, ny, visited, random);
            }
        }
    }

    // North is along +x of the first index, East along +y of the second.
    static (int, int) step(int x, int y, Direction d)
    {
        return d switch
        {
            Direction.North => (x + 1, y),
            Direction.South => (x - 1, y),
            Direction.East => (x, y + 1),
            _ => (x, y - 1),
        };
    }

    public bool getOpen(int x, int y, Direction d)
    {
        return open[x, y, (int)d];
    }
}
