namespace DorlaDor.Constants
{
    /// <summary>
    /// Sample buffers of the device sampler: a number of buffers, each holding the samples of one channel.
    /// </summary>
    public static class SamplerConstants
    {
        public const uint TotalNumberOfChannelDataBuffers = 16;
        public const uint SingleChannelDataBufferSize = 512;
        public const uint TotalChannelsDataBuffersSize = TotalNumberOfChannelDataBuffers * SingleChannelDataBufferSize;
    }
}
