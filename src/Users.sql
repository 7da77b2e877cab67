CREATE TABLE Users (
    userid NVARCHAR(100),
    token NVARCHAR(400),
    auth_mac NVARCHAR(50),
    auth_status INT
);
