// Stand-in for Emgu.CV (not served here): a cascade classifier that evaluates an OpenCV Haar
// cascade file (the new XML format: stages of boosted trees over upright Haar features), written
// from the file format.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using Emgu.CV.Structure;

namespace Emgu.CV
{
    public class CascadeClassifier
    {
        private class Stage
        {
            public double Threshold;
            public Tree[] Trees;
        }

        /// <summary>
        /// Nodes hold four numbers each: left, right, feature index, threshold. A child of zero or
        /// less is the leaf with the index -child.
        /// </summary>
        private class Tree
        {
            public double[] Nodes;
            public double[] Leaves;
        }

        /// <summary>
        /// Rects hold x, y, width, height of each rectangle, Weights one weight each.
        /// </summary>
        private class Feature
        {
            public int[] Rects;
            public double[] Weights;
        }

        private readonly int width;
        private readonly int height;
        private readonly Stage[] stages;
        private readonly Feature[] features;

        public CascadeClassifier(string fileName)
        {
            var cascade = XDocument.Load(fileName).Root.Element("cascade");
            this.width = (int)cascade.Element("width");
            this.height = (int)cascade.Element("height");

            this.stages = cascade.Element("stages").Elements("_").Select(s => new Stage
            {
                Threshold = Numbers(s.Element("stageThreshold"))[0],
                Trees = s.Element("weakClassifiers").Elements("_").Select(t => new Tree
                {
                    Nodes = Numbers(t.Element("internalNodes")),
                    Leaves = Numbers(t.Element("leafValues"))
                }).ToArray()
            }).ToArray();

            this.features = cascade.Element("features").Elements("_").Select(f =>
            {
                if ((int?)f.Element("tilted") == 1)
                {
                    throw new NotSupportedException("Tilted Haar features are not supported.");
                }

                var rects = f.Element("rects").Elements("_").Select(Numbers).ToArray();
                return new Feature
                {
                    Rects = rects.SelectMany(r => r.Take(4).Select(v => (int)v)).ToArray(),
                    Weights = rects.Select(r => r[4]).ToArray()
                };
            }).ToArray();
        }

        /// <summary>
        /// Searches windows of the cascade's size over the picture shrunk by growing scales (by
        /// scaleFactor each), and returns the groups of hits that have more than minNeighbors
        /// members, each as its average rectangle.
        /// </summary>
        public Rectangle[] DetectMultiScale(Image<Gray, byte> image, double scaleFactor, int minNeighbors, Size minSize)
        {
            var grey = image.GreyBytes();
            int w = image.Size.Width, h = image.Size.Height;
            var hits = new List<Rectangle>();

            var scale = Math.Max(1.0, Math.Max((double)minSize.Width / this.width, (double)minSize.Height / this.height));
            for (; w / scale >= this.width && h / scale >= this.height; scale *= scaleFactor)
            {
                int sw = (int)(w / scale), sh = (int)(h / scale), stride = sw + 1;

                // Integral images of the shrunk picture (nearest pixel) and of its squares, with a
                // zero row and column in front.
                var sum = new int[stride * (sh + 1)];
                var sq = new long[stride * (sh + 1)];
                for (var y = 0; y < sh; y++)
                {
                    int row = 0, src = (int)(y * scale) * w;
                    long rowSq = 0;
                    for (var x = 0; x < sw; x++)
                    {
                        int v = grey[src + (int)(x * scale)], i = (y + 1) * stride + x + 1;
                        row += v;
                        rowSq += v * v;
                        sum[i] = sum[i - stride] + row;
                        sq[i] = sq[i - stride] + rowSq;
                    }
                }

                var step = scale > 2 ? 1 : 2;
                for (var y = 0; y + this.height <= sh; y += step)
                {
                    for (var x = 0; x + this.width <= sw; x += step)
                    {
                        if (this.Passes(sum, sq, stride, y * stride + x))
                        {
                            hits.Add(new Rectangle((int)(x * scale), (int)(y * scale), (int)(this.width * scale), (int)(this.height * scale)));
                        }
                    }
                }
            }

            return Group(hits, minNeighbors);
        }

        /// <summary>
        /// Runs the stages on the window whose top left corner is at offset in the integral
        /// images. Features are compared on the window normalised to unit variance.
        /// </summary>
        private bool Passes(int[] sum, long[] sq, int stride, int offset)
        {
            long area = this.width * this.height;
            long s = Sum(sum, stride, offset, this.width, this.height);
            var q = sq[offset] + sq[offset + this.height * stride + this.width] - sq[offset + this.width] - sq[offset + this.height * stride];
            var spread = area * q - s * s;
            var norm = spread > 0 ? Math.Sqrt(spread) : 1;

            foreach (var stage in this.stages)
            {
                double total = 0;
                foreach (var tree in stage.Trees)
                {
                    var node = 0;
                    while (true)
                    {
                        var feature = this.features[(int)tree.Nodes[node * 4 + 2]];
                        double value = 0;
                        for (var r = 0; r < feature.Weights.Length; r++)
                        {
                            var rect = feature.Rects;
                            value += feature.Weights[r] * Sum(sum, stride, offset + rect[r * 4 + 1] * stride + rect[r * 4], rect[r * 4 + 2], rect[r * 4 + 3]);
                        }

                        var next = (int)tree.Nodes[node * 4 + (value < tree.Nodes[node * 4 + 3] * norm ? 0 : 1)];
                        if (next <= 0)
                        {
                            total += tree.Leaves[-next];
                            break;
                        }

                        node = next;
                    }
                }

                if (total < stage.Threshold)
                {
                    return false;
                }
            }

            return true;
        }

        private static double[] Numbers(XElement element)
        {
            return element.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        private static int Sum(int[] sum, int stride, int offset, int w, int h)
        {
            return sum[offset] + sum[offset + h * stride + w] - sum[offset + w] - sum[offset + h * stride];
        }

        /// <summary>
        /// Hits whose sides lie within a fifth of their size of each other's fall in one group.
        /// </summary>
        private static Rectangle[] Group(List<Rectangle> hits, int minNeighbors)
        {
            var group = Enumerable.Range(0, hits.Count).ToArray();
            Func<int, int> root = null;
            root = i => group[i] == i ? i : root(group[i]);

            for (var i = 0; i < hits.Count; i++)
            {
                for (var j = 0; j < i; j++)
                {
                    Rectangle a = hits[i], b = hits[j];
                    var d = 0.1 * (Math.Min(a.Width, b.Width) + Math.Min(a.Height, b.Height));
                    if (Math.Abs(a.X - b.X) <= d && Math.Abs(a.Y - b.Y) <= d && Math.Abs(a.Right - b.Right) <= d && Math.Abs(a.Bottom - b.Bottom) <= d)
                    {
                        group[root(i)] = root(j);
                    }
                }
            }

            return Enumerable.Range(0, hits.Count).GroupBy(root)
                .Where(g => g.Count() > minNeighbors)
                .Select(g => new Rectangle(
                    (int)g.Average(i => hits[i].X), (int)g.Average(i => hits[i].Y),
                    (int)g.Average(i => hits[i].Width), (int)g.Average(i => hits[i].Height)))
                .ToArray();
        }
    }
}
